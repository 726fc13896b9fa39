/*
 * Declares receivables operations: listing within an optional date range, where FiltroDataEnum
 * picks which date the range applies to, plus selecting, inserting, updating and deleting by int
 * code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.ContasReceberModels;
using System;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IContasReceberService
    {
        ListResponse<ContasReceberItem> Listar(DateTime? dataInicial, DateTime? dataFinal, FiltroDataEnum filtro);
        SingleResponse<ContasReceberDetalheItem> Selecionar(int codigo);
        SingleResponse<int> Inserir(ContasReceberSalvarParam param);
        IExecutionResponse Alterar(int codigo, ContasReceberSalvarParam param);
        IExecutionResponse Excluir(int codigo, int codigoUsuario);
    }
}
