/*
 * Declares fiscal checks on an order by codPedido and a grouping of the order's items. It also
 * returns two nullable int counts, one of notes to emit and one of notes in contingency.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels;

namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    public interface INFComumService
    {
        SingleResponse<bool> VerificarEmissaoNotaValida(int codPedido);
        ListResponse<GrupoItemPedidoViewModel> SelecionarGrupamentoItens(int codPedido);
        SingleResponse<bool?> ValidarPagamentoEmissao(int codPedido);
        SingleResponse<int?> PesquisarQtdeNotasEmitir();
        SingleResponse<int?> PesquisarQtdeNotasContingencia();
    }
}
