/*
 * Turns raw response bodies from the delivery API into typed SingleResponse results by
 * deserializing them with Newtonsoft.Json. Each method wraps one deserialization in a try/catch,
 * so a parse failure becomes a failed SingleResponse instead of propagating. Callers such as
 * EntregadorOperacoes then check Success or call ThrowWhenFalse on the result. Two methods treat a
 * null or empty body as a not-found failure before any parsing is attempted.
 */
namespace EntregadorApi
{
    using ApiClient.Abstractions.Entregador;
    using ApiClient.Abstractions.Entregador.Modelos;
    using ApiClient.Abstractions.Entregador.Modelos.Entregadores;
    using ApiClient.Abstractions.Entregador.Modelos.Restaurantes;
    using Consumer.CommonObjects.Logging;
    using Consumer.CommonObjects.Responses;
    using Newtonsoft.Json;
    using CALVONO.Common.Extensions;
    using System;

    public class ConversorResultado : IConversorResultado
    {
        private readonly ILogger logger;

        public ConversorResultado(ILogger logger)
        {
            this.logger = logger;
        }

        public SingleResponse<DefaultResponse> TransformarRetornoEnvio(string retorno)
        {
            try
            {
                return new SingleResponse<DefaultResponse>(JsonConvert.DeserializeObject<DefaultResponse>(retorno));
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this failure keeps only the innermost exception
                // message plus the raw body text in the error string, so a malformed body such as
                // abc appears verbatim in the message, and the exception object itself is not
                // passed on.
                var message = $"Erro ao converter o retorno: '{ex.GetInnerMostExceptionMessage()}'. Conteúdo: {retorno}.";

                return new SingleResponse<DefaultResponse>(false, message);
            }
        }

        public SingleResponse<NewDeliverymanResponse> TransformarRetornoNovoEntregador(string retorno)
        {
            try
            {
                return new SingleResponse<NewDeliverymanResponse>(JsonConvert.DeserializeObject<NewDeliverymanResponse>(retorno));
            }
            catch (Exception ex)
            {
                return new SingleResponse<NewDeliverymanResponse>(ex, "Não foi possível converter o retorno do entregador.");
            }
        }

        public SingleResponse<DeliverymanResponse> TransformarRetornoEntregador(string retorno)
        {
            try
            {
                // A null or empty body is read as the API finding no deliveryman, so it goes
                // straight to a not-found failure instead of reaching the deserializer.
                if (!String.IsNullOrEmpty(retorno))
                {
                    return new SingleResponse<DeliverymanResponse>(JsonConvert.DeserializeObject<DeliverymanResponse>(retorno));
                }
                else
                {
                    return new SingleResponse<DeliverymanResponse>() { Success = false, ErrorMessage = "Entregador não encontrado." };
                }
            }
            catch (Exception ex)
            {
                // Exceptions from deserializing a non-empty body land here and are wrapped by the
                // exception-taking constructor with a fixed message.
                return new SingleResponse<DeliverymanResponse>(ex, "Não foi possível converter o retorno do entregador.");
            }
        }

        public SingleResponse<RemoveDeliverymanLinkResponse> TransformarRetornoDesvincularEntregador(string retorno)
        {
            try
            {
                // Same rule as the single-deliveryman conversion: an empty body yields the same
                // not-found failure message, while a non-empty one is deserialized.
                if (!String.IsNullOrEmpty(retorno))
                {
                    return new SingleResponse<RemoveDeliverymanLinkResponse>(JsonConvert.DeserializeObject<RemoveDeliverymanLinkResponse>(retorno));
                }
                else
                {
                    return new SingleResponse<RemoveDeliverymanLinkResponse>() { Success = false, ErrorMessage = "Entregador não encontrado." };
                }
            }
            catch (Exception ex)
            {
                return new SingleResponse<RemoveDeliverymanLinkResponse>(ex, "Não foi possível converter o retorno do entregador.");
            }
        }

        public SingleResponse<RestaurantDeliverymanPositionResponseListGenericResponse> TransformarRetornoPosicaoEntregadores(string retorno)
        {
            try
            {
                // With FloatParseHandling.Double, floating-point JSON values read as untyped
                // tokens become double instead of decimal, while typed properties still follow
                // their declared type. Only this conversion, whose content carries latitude and
                // longitude, passes custom settings.
                var settings = new JsonSerializerSettings
                {
                    FloatParseHandling = FloatParseHandling.Double
                };

                return new SingleResponse<RestaurantDeliverymanPositionResponseListGenericResponse>(JsonConvert.DeserializeObject<RestaurantDeliverymanPositionResponseListGenericResponse>(retorno, settings));
            }
            catch (Exception ex)
            {
                return new SingleResponse<RestaurantDeliverymanPositionResponseListGenericResponse>(ex, "Não foi possível converter o retorno da posição dos entregadores.");
            }
        }

        public SingleResponse<PerfilRestauranteResponse> TransformarRetornoPerfil(string retorno)
        {
            try
            {
                // There is no empty-body check here, so the deserializer's handling of the input
                // decides between success and the catch below.
                return new SingleResponse<PerfilRestauranteResponse>(JsonConvert.DeserializeObject<PerfilRestauranteResponse>(retorno));
            }
            catch (Exception ex)
            {
                return new SingleResponse<PerfilRestauranteResponse>(ex, "Não foi possível converter o retorno da entrada.");
            }
        }

        public SingleResponse<SyncOrderStatusResponse> TransformarRetornoStatusPedido(string retorno)
        {
            try
            {
                return new SingleResponse<SyncOrderStatusResponse>(JsonConvert.DeserializeObject<SyncOrderStatusResponse>(retorno));
            }
            catch (Exception ex)
            {
                return new SingleResponse<SyncOrderStatusResponse>(ex, "Não foi possível converter o retorno do entregador.");
            }
        }
    }
}
