using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.Services.V20.Pedidos
{
    // Conferencia dos totais do pedido contra os itens raiz.
    // A soma dos itens e truncada em 2 casas e comparada com o subtotal recebido,
    // tanto com quanto sem os itens de vasilhame.
    public class ConferenciaTotaisResultado
    {
        public bool Divergente { get; set; }
        public decimal SomaItens { get; set; }
    }

    public static class ConferenciaTotaisPedido
    {
        public static ConferenciaTotaisResultado Conferir(
            IEnumerable<PedidoItemVisaoModel> itensRaiz,
            decimal subtotalConsolidado)
        {
            var resultado = new ConferenciaTotaisResultado();

            if (itensRaiz == null)
            {
                return resultado;
            }

            // A soma considera apenas os itens ativos.
            var itensAtivos = itensRaiz.Where(i => i != null && i.Ativo).ToList();
            // With no active items, or a null list at line 28, the result is not divergent and the
            // sum is zero, whatever the subtotal.
            if (itensAtivos.Count == 0)
            {
                return resultado;
            }

            // Active items with a null ValorTotal are left out of both sums but still keep the
            // list non-empty.
            decimal somaBruta = CALVONO.Common.FormatacaoHelper.Truncar(
                itensAtivos.Where(i => i.ValorTotal.HasValue).Sum(i => i.ValorTotal.Value), 2);

            decimal somaSemVasilhame = CALVONO.Common.FormatacaoHelper.Truncar(
                itensAtivos
                    .Where(i => i.TipoItem != CALVONO.Common.PedidoItemTipos.Vasilhame
                                && i.ValorTotal.HasValue)
                    .Sum(i => i.ValorTotal.Value), 2);

            // The reported sum is always the one without containers, even when the subtotal
            // matched the gross sum.
            resultado.SomaItens = somaSemVasilhame;
            // Divergent only when the subtotal matches neither sum, so a subtotal that includes or
            // excludes container items both pass. For example, items of 10.239 and a 5.00
            // container give sums of 10.23 and 15.23, and either value is accepted.
            resultado.Divergente = (somaSemVasilhame != subtotalConsolidado)
                                && (somaBruta != subtotalConsolidado);

            return resultado;
        }
    }
}
