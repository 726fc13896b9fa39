using CALVONO.Common;
using CALVONO.Consumer.Data.Business;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// State checks on an order and on an order item: each answers success, or a failure carrying
    /// the reason, so the services can gather every reason before they answer.
    /// </summary>
    internal static class PedidoValidacoes
    {
        private static readonly string[] TagsMobileEmEspera = { "M-NV", "M-P2" };

        private static IExecutionResponse Validar(bool valido, string mensagem)
            => valido ? new ExecutionResponse() : new ExecutionResponse(false, mensagem);

        public static IExecutionResponse VerificarFechado(this PEDIDOS self)
            => Validar(self.DATAFECHAMENTO == null, $"O pedido {self.CODIGO} está fechado.");

        public static IExecutionResponse VerificarExcluido(this PEDIDOS self)
            => Validar(self.DATADELETE == null, $"O pedido {self.CODIGO} foi excluído.");

        /// <summary>Fails for an order that is still open, the opposite of VerificarFechado.</summary>
        public static IExecutionResponse VerificarAberto(this PEDIDOS self)
            => Validar(self.DATAFECHAMENTO != null, $"O pedido {self.CODIGO} está aberto.");

        public static IExecutionResponse VerificarContaSolicitada(this PEDIDOS self)
            => Validar(self.CONTASOLICITADA != "S", $"O pedido {self.CODIGO} está com a conta solicitada.");

        public static IExecutionResponse VerificarNotaEmitida(this PEDIDOS self)
            => Validar(self.NOTAEMITIDA != 1, string.Format(PedidoServiceRes.PedidoPossuiNotaFiscalEmitida, self.CODIGO));

        /// <summary>Fails while items sent from the mobile app wait to be processed (tags "M-NV" and "M-P2").</summary>
        public static IExecutionResponse ValidarProcessamentoMobile(this PEDIDOS self)
            => Validar(System.Array.IndexOf(TagsMobileEmEspera, self.TAG ?? "") < 0, $"O pedido {self.CODIGO} possui itens do mobile aguardando processamento.");

        public static PedidosTipo RetornarTipo(this PEDIDOS self)
            => PedidoFuncoes.RetornarTipo(self.NUMERO);

        /// <summary>A delivery row without a type counts as delivery to the address.</summary>
        public static EntregaTipos RetornarTipoEntrega(this DELIVERY self)
            => (EntregaTipos)(self.CODIGOTIPOENTREGA ?? (int)EntregaTipos.Delivery);

        /// <summary>True for orders that came from a delivery integration (iFood, Rappi, ClickRetire).</summary>
        public static bool IsOnline(this PEDIDOS self)
            => PedidoFuncoes.VerificarIntegracao(PedidoFuncoes.RetornarOrigem(self.CODIGOPEDIDOORIGEM));

        public static IExecutionResponse VerificarExcluido(this ITENSPEDIDO self)
            => Validar(self.DATADELETE == null, $"O item {self.CODIGO} do pedido foi excluído.");

        /// <summary>Fails for an item already tied to a payment.</summary>
        public static IExecutionResponse VerificarPagamento(this ITENSPEDIDO self)
            => Validar(self.CODIGOPAGAMENTO == null, $"O item {self.CODIGO} do pedido possui pagamento.");
    }
}
