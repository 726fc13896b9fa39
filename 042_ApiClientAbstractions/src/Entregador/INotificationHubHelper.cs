using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;

namespace ApiClient.Abstractions.Entregador
{
    /// <summary>
    /// Conexão com o hub de notificações da API de entregadores: recebe os novos status dos pedidos
    /// e as posições dos entregadores e os repassa aos handlers.
    /// </summary>
    public interface INotificationHubHelper
    {
        /// <summary>Quando a conexão foi iniciada; null enquanto parada.</summary>
        DateTime? StartedAt { get; }

        /// <summary>Quando chegou o último status de pedido.</summary>
        DateTime? LastReceiveStatusAt { get; }

        /// <summary>Quando chegou a última posição de entregador.</summary>
        DateTime? LastReceiveTrackingAt { get; }

        ILogger Logger { get; set; }

        /// <summary>Recebe cada status de pedido vindo do hub (ou da sincronização após reconexão).</summary>
        Action<StatusModel> NewStatusHandler { get; set; }

        /// <summary>Recebe cada posição de entregador vinda do hub.</summary>
        Action<TrackingModel> NewTrackingHandler { get; set; }

        /// <summary>Fornece o token de acesso da conexão.</summary>
        Func<Task<string>> GetAccessTokenCallback { get; set; }

        /// <summary>Fornece os pedidos em entrega a sincronizar depois de uma reconexão.</summary>
        Func<List<StatusModel>> GetPedidosEntregadorHandler { get; set; }

        Task<IExecutionResponse> StartAsync();

        Task StopAsync();
    }
}
