/*
 * Runs delivery-API operations for a restaurant: each async method sends a POST, GET or PUT
 * through the shared EntregadorApiManager, hands the raw body to apiManager.Conversor for typing,
 * and turns every failure into a failed response instead of an exception. Inside each method,
 * failures are raised as ResponseException or other exceptions and mapped by ordered catch blocks
 * that log through the optional logger. The position query also flattens the API's deliveryman
 * list into TrackingModel entries and logs the raw body when anything goes wrong.
 */
namespace EntregadorApi
{
    using ApiClient.Abstractions.Entregador.Modelos;
    using ApiClient.Abstractions.Entregador.Modelos.Entregadores;
    using ApiClient.Abstractions.Entregador.Modelos.Restaurantes;
    using Consumer.CommonObjects;
    using Consumer.CommonObjects.Logging;
    using Consumer.CommonObjects.Responses;
    using Consumer.Utils.Extensions.Logging;
    using Consumer.Utils.Extensions.Responses;
    using Newtonsoft.Json;
    using CALVONO.Common;
    using CALVONO.Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ApiClient.Abstractions.Entregador;

    public class EntregadorOperacoes
    {
        private readonly ILogger logger;

        /// <summary>
        /// Supplies the HTTP calls and the Conversor used to parse their string bodies; it is
        /// passed in by the caller and shared by all methods.
        /// </summary>
        private readonly EntregadorApiManager apiManager;

        public EntregadorOperacoes(ILogger log, EntregadorApiManager api)
        {
            this.logger = log;
            this.apiManager = api;
        }

        /// <summary>
        /// Método de envio de perfil do restaurante.
        /// </summary>
        public async Task<SingleResponse<PerfilRestauranteResponse>> GerenciarPerfilAsync(UpdateRestaurant restaurante)
        {
            try
            {
                logger?.WriteInfo($"Restaurante: {restaurante.Id}");

                // Three minutes for the profile upload; the deliveryman lookup below allows only
                // fifteen seconds.
                var options = new RequestOptions(TimeSpan.FromMinutes(3));

                var retorno = await apiManager.EnviarPostAsync("api/v1/Restaurant/CreateOrUpdateProfile", options, JsonConvert.SerializeObject(restaurante));

                retorno.ThrowWhenFalse();

                // A successful call with no body is treated as a rule failure, and its message is
                // returned to the caller unchanged by the RuleValidationException catch.
                if (retorno.Model == null)
                {
                    throw new RuleValidationException("Não foi possível realizar a autenticação.");
                }

                var retornoAnalise = apiManager.Conversor.TransformarRetornoPerfil(retorno.Model);

                retornoAnalise.ThrowWhenFalse();

                return retornoAnalise;
            }
            catch (ResponseException responseEx)
            {
                logger?.WriteResponse(responseEx.Response);

                // Here the response is only logged; the caller gets a fixed message rather than
                // the exception's text.
                return new SingleResponse<PerfilRestauranteResponse>(false, "Ocorreu um erro ao gerenciar perfil do restaurante.");
            }
            catch (RuleValidationException customEx)
            {
                // Like the other catches, this one calls the logger with a null check.
                logger?.WriteError(customEx.Message);

                return new SingleResponse<PerfilRestauranteResponse>(false, customEx.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);

                return new SingleResponse<PerfilRestauranteResponse>(false, "Ocorreu um erro no gerenciamento do perfil do restaurante.");
            }
        }

        /// <summary>
        /// Método de obtenção da posição de todos os entregadore
        /// </summary>
        public async Task<ListResponse<TrackingModel>> ObterPosicaoTodosEntregadoresAsync()
        {
            // Keeps the raw body outside the try so it can be logged at the end. It is filled once
            // the GET returns and cleared on success, so it is logged only for failures that
            // happen after the GET; earlier failures log it empty.
            string respposicao = null;
            ListResponse<TrackingModel> resultado;
            try
            {
                logger?.WriteInfo("Pré solicitação das posições dos entregadores");

                var options = new RequestOptions(TimeSpan.FromMinutes(3));

                var retorno = await apiManager.EnviarGetAsync("api/v1/Restaurant/AllDeliverymanPosition", options);

                // Throws only when the call failed and also has no body. A failed call that still
                // returned a body, for example an error JSON, goes on to the converter and is
                // judged by the checks below.
                if (!retorno.Success && retorno.Model == null)
                {
                    throw new ResponseException(retorno, "Não foi possível solicitar a posição dos entregadores.");
                }

                respposicao = retorno.Model;
                var retornoAnalise = apiManager.Conversor.TransformarRetornoPosicaoEntregadores(retorno.Model);

                // Three failure layers are kept apart: the body could not be parsed, it parsed to
                // null, or the payload itself reports Success false with its Error_Message.
                if (!retornoAnalise.Success)
                {
                    throw new ResponseException(retornoAnalise, "Ocorreu um erro ao analisar o retorno da posição dos entregadores.");
                }

                if (retornoAnalise.Model == null)
                {
                    throw new ResponseException(retornoAnalise, "Ocorreu um erro ao analisar o modelo de retorno da posição dos entregadores.");
                }

                if (retornoAnalise.Model.Success == false)
                {
                    throw new ResponseException($"Ocorreu uma falha no recebimento do conteúdo da posição dos entregadores ({retornoAnalise.Model.Error_Message}).");
                }

                List<TrackingModel> trackings = new List<TrackingModel>();

                // A null Content gives a successful, empty list rather than an error.
                if (retornoAnalise.Model.Content != null)
                {
                    foreach (var restaurantDeliverymanPositionResponse in retornoAnalise.Model.Content)
                    {
                        // Deliverymen without a last geolocation are skipped, so three entries
                        // with one missing position give two trackings.
                        if (restaurantDeliverymanPositionResponse.LastGeolocation != null)
                        {
                            TrackingModel tracking = new TrackingModel
                            {
                                DeliverymanId = restaurantDeliverymanPositionResponse.Id,
                                Latitude = restaurantDeliverymanPositionResponse.LastGeolocation.Latitude,
                                Longitude = restaurantDeliverymanPositionResponse.LastGeolocation.Longitude,
                                LastUpdate = restaurantDeliverymanPositionResponse.LastGeolocation.DateTimeInsert
                            };
                            trackings.Add(tracking);
                        }
                    }
                }
                respposicao = null;
                resultado = new ListResponse<TrackingModel>(true, "Posição dos entregadores retornada com sucesso.") { Model = trackings };
            }
            catch (ResponseException responseEx)
            {
                logger?.WriteResponse(responseEx.Response);

                resultado = new ListResponse<TrackingModel>(responseEx);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);

                resultado = new ListResponse<TrackingModel>(ex, "Erro ao solicitar a posição dos entregadores.");
            }

            // Both catches leave resultado failed, so this single check logs the raw body for
            // every error path after the GET.
            if (!resultado.Success)
            {
                logger?.WriteInfo("Resposta da posição: " + respposicao);
            }

            return resultado;
        }

        /// <summary>
        /// Método de obtenção de informações de entregador já vinculado para navar.
        /// </summary>
        public async Task<SingleResponse<DeliverymanResponse>> ObterEntregadorCadastradoAppAsync(string cpf)
        {
            try
            {
                // The log prefix is taken from the cpf as received, before normalization, and only
                // the LadoEsquerdo(3) value is logged, not the full document.
                var inicioCpf = cpf.LadoEsquerdo(3);

                logger?.WriteInfo("Obtenção da entregador: " + inicioCpf);

                // The value is normalized with Helper.RetornaNumerosApenas before it is placed in
                // the URL path.
                cpf = Helper.RetornaNumerosApenas(cpf);

                var options = new RequestOptions(TimeSpan.FromSeconds(15));

                var retorno = await apiManager.EnviarGetAsync($"api/v1/Restaurant/GetDeliverymanByMainDocument/{cpf}", options);

                // Same rule as the position query: only a failed call without a body stops here.
                // An empty body reaches the converter, which reports the deliveryman as not found.
                if (!retorno.Success && retorno.Model == null)
                {
                    throw new ResponseException(retorno, "Não foi possível obter informações do entregador.");
                }

                var retornoAnalise = apiManager.Conversor.TransformarRetornoEntregador(retorno.Model);

                retornoAnalise.ThrowWhenFalse();

                return retornoAnalise;
            }
            catch (ResponseException responseEx)
            {
                logger?.WriteResponse(responseEx.Response);

                // Unlike the profile method, the ResponseException itself goes to the response
                // constructor instead of a fixed message.
                return new SingleResponse<DeliverymanResponse>(responseEx);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);

                return new SingleResponse<DeliverymanResponse>(ex, "Erro ao solicitar dados do entregador.");
            }
        }

        /// <summary>
        /// Método de atualização de endereço.
        /// </summary>
        public async Task<IExecutionResponse> AtualizarEnderecoAsync(UpdateRestaurant restaurante)
        {
            try
            {
                logger?.WriteInfo($"Restaurante: {restaurante.Id}");

                var options = new RequestOptions(TimeSpan.FromMinutes(3));

                // The PUT body is never parsed: once the call passes ThrowWhenFalse, a default
                // ExecutionResponse is returned as success.
                var retorno = await apiManager.EnviarPutAsync("api/v1/Restaurant/UpdateProfile", options, JsonConvert.SerializeObject(restaurante));

                retorno.ThrowWhenFalse();

                return new ExecutionResponse();
            }
            catch (ResponseException responseEx)
            {
                logger?.WriteResponse(responseEx.Response);

                // Here the exception's own message reaches the caller.
                return new ExecutionResponse(false, responseEx.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);

                return new ExecutionResponse(ex, "Ocorreu um erro ao atualizar endereço.");
            }
        }
    }
}
