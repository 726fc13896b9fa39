/*
 * Declares campaign-type operations keyed by short codes, including a key-value listing and
 * VerificarAtivo, whose bool? result means callers must handle a missing value as well as true and
 * false.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Crm
{
    public interface ICrmTipoCampanhaService
    {
        ListResponse<TipoCampanhaModel> Listar();
        ListResponse<KeyValuePair<short, string>> ListarChaveValor();
        SingleResponse<TipoCampanhaDto> Selecionar(short codTipoCampanha);
        SingleResponse<short?> Salvar(TipoCampanhaDto dto);
        IExecutionResponse Excluir(short codTipoCampanha);
        SingleResponse<bool?> VerificarAtivo(short codTipoCampanha);
    }
}
