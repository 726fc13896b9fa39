using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.App.Forms;

namespace Consumer.Services.Extensoes
{
    /// <summary>
    /// Status checks that keep a delivery from being edited once it has left (S) or been
    /// finished/delivered (F); each answers success or a failure carrying the reason.
    /// </summary>
    public static class DeliveryValidacao
    {
        private static IExecutionResponse Validar(bool valido, string mensagem)
            => valido ? new ExecutionResponse() : new ExecutionResponse(false, mensagem);

        public static IExecutionResponse VerificarSaiuParaEntrega(DELIVERY delivery)
            => Validar(delivery.STATUS != "S", PedidosRes.NaoEPossivelAlterarPoisStatusAlteradoSaiuPara);

        public static IExecutionResponse VerificarFinalizadoEntregue(DELIVERY delivery)
            => Validar(delivery.STATUS != "F", PedidosRes.NaoEPossivelAlterarPedidoStatusFinalizadoEntregue);
    }
}
