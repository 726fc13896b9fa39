/*
 * Declares TEF acquirer operations: selecting by code, searching with sigla and CNPJ filters,
 * saving with a nullable int result, and looking up one acquirer by CNPJ or sigla.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.TefAdquirente;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface ITefAdquirenteService
    {
        SingleResponse<TefAdquirenteDto> Selecionar(int codigo);
        ListResponse<TefAdquirenteItemDto> Pesquisar(string filtroSigla, string filtroCnpj);
        SingleResponse<int?> Salvar(TefAdquirenteDto modelo);
        SingleResponse<TefAdquirenteItemDto> RetornarAdquirentePorCnpjOuSigla(string cnpj, string sigla);
    }
}
