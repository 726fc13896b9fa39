using ApiClient.Abstractions.Entregador.Modelos;
using ApiClient.Abstractions.Entregador.Modelos.Entregadores;
using ApiClient.Abstractions.Entregador.Modelos.Restaurantes;
using Consumer.CommonObjects.Responses;

namespace ApiClient.Abstractions.Entregador
{
    /// <summary>
    /// Transforma os corpos JSON devolvidos pela API de entregadores nos modelos de resposta; uma
    /// falha de conversão volta como resposta sem sucesso.
    /// </summary>
    public interface IConversorResultado
    {
        SingleResponse<DefaultResponse> TransformarRetornoEnvio(string retorno);

        SingleResponse<NewDeliverymanResponse> TransformarRetornoNovoEntregador(string retorno);

        SingleResponse<DeliverymanResponse> TransformarRetornoEntregador(string retorno);

        SingleResponse<RemoveDeliverymanLinkResponse> TransformarRetornoDesvincularEntregador(string retorno);

        SingleResponse<RestaurantDeliverymanPositionResponseListGenericResponse> TransformarRetornoPosicaoEntregadores(string retorno);

        SingleResponse<PerfilRestauranteResponse> TransformarRetornoPerfil(string retorno);

        SingleResponse<SyncOrderStatusResponse> TransformarRetornoStatusPedido(string retorno);
    }
}
