/*
 * Declares account-category operations: separate expense and revenue listings, a DRE group
 * listing, and insert, update and delete. A category may nest under an optional parent code and
 * link to an optional short DRE group code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.CategoriaContaModels;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface ICategoriaContaService
    {
        ListResponse<CategoriaContaItem> ListarDespesa();
        ListResponse<CategoriaContaItem> ListarReceita();
        ListResponse<GrupoDREItem> ListarGrupoDRE();
        SingleResponse<CategoriaContaDto> Selecionar(int codCategoria);
        SingleResponse<int> Inserir(string descricao, string tipo, int? codigoPai, short? codigoGrupoDRE);
        IExecutionResponse Alterar(int codCategoria, string descricao, int? codigoPai, short? codigoGrupoDRE);
        IExecutionResponse Excluir(int codCategoria, ExclusaoCategoriaParam param);
    }
}
