/*
 * Keeps a SignalR client connection to the "tracking" hub under a configured base address.
 * Incoming status and tracking messages arrive as JSON strings, are turned into models and are
 * passed to caller-supplied handlers, and the time each kind last arrived is recorded. The
 * access-token callback is read when StartAsync builds the connection, so it must be set first.
 * The handlers are looked up on each message. After an automatic reconnect, the caller's current
 * order list is sent to a sync endpoint and the returned statuses are replayed through the status
 * handler. StartAsync reports failure as an execution response instead of throwing.
 */
using ApiClient.Abstractions.Entregador;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using EntregadorApi;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace EntregadorApi
{
    public class NotificationHubHelper : INotificationHubHelper
    {
        /// <summary>
        /// Assigned only in StartAsync; until then StopAsync fails on it and only logs the error.
        /// </summary>
        private Microsoft.AspNetCore.SignalR.Client.HubConnection connection;
        private readonly RequestAddress address;
        private const string MENSAGEM_ERRO_INICIAR = "Ocorreu um erro ao iniciar o hub de notificações.";
        public Nullable<DateTime> StartedAt { get; private set; }
        public Nullable<DateTime> LastReceiveStatusAt { get; private set; }
        public Nullable<DateTime> LastReceiveTrackingAt { get; private set; }
        public ILogger Logger { get; set; }
        public Action<ApiClient.Abstractions.Entregador.StatusModel> NewStatusHandler { get; set; }
        public Action<TrackingModel> NewTrackingHandler { get; set; }
        /// <summary>
        /// Supplies the token for the hub connection and, during resync, for the API manager.
        /// </summary>
        public Func<Task<string>> GetAccessTokenCallback { get; set; }
        /// <summary>
        /// Should return the orders to resync; a null or empty list skips the sync call.
        /// </summary>
        public Func<List<StatusModel>> GetPedidosEntregadorHandler { get; set; }

        public NotificationHubHelper(RequestAddress requestAddress)
        {
            this.address = requestAddress;
        }

        public async Task<IExecutionResponse> StartAsync()
        {
            IExecutionResponse executionResponse = null;
            try
            {
                this.Logger?.WriteInfo("Inicialização SignalR", null, "StartAsync");
                string url = this.address.BaseAdress + "tracking";
                this.connection = new HubConnectionBuilder().WithUrl(url, Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets, options =>
                {
                    // Skipping negotiation is only valid because the transport is fixed to
                    // WebSockets.
                    options.SkipNegotiation = true;
                    options.AccessTokenProvider = GetAccessTokenCallback;
                })
                .WithAutomaticReconnect()
                .Build();

                this.connection.On<string>("ReceivedNewStatusOrderMessage", param =>
                {
                    // The timestamp is set before deserializing, so it records an arrival even
                    // when the payload fails to parse.
                    this.LastReceiveStatusAt = DateTime.Now;
                    StatusModel statusReceived = JsonConvert.DeserializeObject<StatusModel>(param);
                    NewStatusHandler?.Invoke(statusReceived);
                });

                this.connection.On<string>("ReceivedNewTrackingMessage", param =>
                {
                    this.LastReceiveTrackingAt = DateTime.Now;
                    TrackingModel statusReceived = JsonConvert.DeserializeObject<TrackingModel>(param);
                    NewTrackingHandler?.Invoke(statusReceived);
                });

                // Messages sent while the link was down are not replayed by SignalR, so statuses
                // are pulled again here; without a status handler the results would have nowhere
                // to go.
                this.connection.Reconnected += async (connectionId) =>
                {
                    try
                    {
                        this.Logger?.WriteInfo("SignalR reconectado. Iniciando lógica de sincronização...", null, "StartAsync");
                        if (this.NewStatusHandler != null)
                        {
                            await this.SincronizarPedidosAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Logger?.WriteException(ex, null, "StartAsync");
                    }
                };

                // A null error means the close was requested, as in StopAsync, so no restart is
                // attempted.
                this.connection.Closed += async (error) =>
                {
                    try
                    {
                        this.Logger?.WriteInfo("SignalR fechado.", null, "StartAsync");
                        if (error != null)
                        {
                            this.Logger?.WriteException(error, null, "StartAsync");
                            // Random.Next excludes its upper bound, so the wait is 0 to 4 whole
                            // seconds; a restart that fails is only logged here and is not
                            // retried.
                            await Task.Delay(new Random().Next(0, 5) * 1000);
                            this.Logger?.WriteInfo("SignalR iniciando nova conexão.", null, "StartAsync");
                            await this.connection.StartAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Logger?.WriteException(ex, null, "StartAsync");
                    }
                };

                await this.connection.StartAsync();
                // StartedAt stays null unless the connection actually started.
                this.StartedAt = DateTime.Now;
                executionResponse = new ExecutionResponse();
            }
            catch (ResponseException resEx)
            {
                this.Logger?.WriteResponse(resEx.Response, null, "StartAsync");
                executionResponse = new ExecutionResponse(false, MENSAGEM_ERRO_INICIAR);
            }
            catch (WebSocketException ex)
            {
                this.Logger?.WriteException(ex, null, "StartAsync");
                // The inner WebException, when present, is logged separately because it can hold
                // HTTP-level detail.
                WebException webEx = ex.InnerException as WebException;
                if (webEx != null)
                {
                    this.Logger?.WriteException(webEx, null, "StartAsync");
                }
                // WebSocket, IO and hub failures return the exception's own message; other
                // failures return the fixed text.
                executionResponse = new ExecutionResponse(false, ex.Message);
            }
            catch (IOException ex)
            {
                this.Logger?.WriteException(ex, null, "StartAsync");
                executionResponse = new ExecutionResponse(false, ex.Message);
            }
            catch (Microsoft.AspNetCore.SignalR.HubException hubEx)
            {
                this.Logger?.WriteException(hubEx, null, "StartAsync");
                executionResponse = new ExecutionResponse(false, hubEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex, null, "StartAsync");
                executionResponse = new ExecutionResponse(false, MENSAGEM_ERRO_INICIAR);
            }

            return executionResponse;
        }

        public async Task StopAsync()
        {
            try
            {
                this.Logger?.WriteInfo("Solicitação de parada do SignalR.", null, "StopAsync");
                await this.connection.StopAsync();
                // The timestamps are cleared only if the stop succeeded; a failed stop leaves them
                // as they were.
                this.StartedAt = null;
                this.LastReceiveStatusAt = null;
                this.LastReceiveTrackingAt = null;
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex, null, "StopAsync");
            }
        }

        private async Task SincronizarPedidosAsync()
        {
            this.Logger?.WriteInfo("Executando a sincronização dos pedidos", null, "SincronizarPedidosAsync");
            var pedidosEntregador = this.GetPedidosEntregadorHandler?.Invoke();
            if (pedidosEntregador != null && pedidosEntregador.Count > 0)
            {
                EntregadorApiManager apiEntregador = new EntregadorApiManager(this.Logger);
                apiEntregador.GetAccessTokenCallback = this.GetAccessTokenCallback;

                // The whole list goes as the JSON body of a PATCH with a 100-second timeout.
                var response = await apiEntregador.EnviarPatchAsync("api/v1/Restaurant/SyncOrderStatus",
                    new ApiClient.Abstractions.Entregador.Modelos.RequestOptions(TimeSpan.FromSeconds(100)), JsonConvert.SerializeObject(pedidosEntregador));

                if (!response.Success)
                {
                    // This exception reaches the catch in the Reconnected handler, which logs it,
                    // so no statuses are replayed.
                    throw new ResponseException(response);
                }

                var restaurante = apiEntregador.Conversor.TransformarRetornoStatusPedido(response.Model);

                // The outer conversion result and the inner model must both report success before
                // any content is used.
                if (restaurante == null || restaurante.Model == null || !restaurante.Success || !restaurante.Model.Success)
                {
                    throw new ResponseException(response);
                }

                foreach (var item in restaurante.Model.Content)
                {
                    // Each returned status goes through the same handler as live messages, but
                    // LastReceiveStatusAt is not updated.
                    this.NewStatusHandler?.Invoke(item);
                }
            }
        }
    }

    /// <summary>
    /// Holds the server root that is joined with "tracking" to form the hub URL.
    /// </summary>
    public class RequestAddress
    {
        public string BaseAdress { get; set; }
    }
}
