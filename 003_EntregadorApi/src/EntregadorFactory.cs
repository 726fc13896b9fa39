/*
 * Builds a NotificationHubHelper for callers: the request address goes to its constructor, the
 * logger and async access-token callback are set by property initializers, and the object is
 * returned as INotificationHubHelper.
 */
namespace EntregadorApi
{
    using ApiClient.Abstractions.Entregador;
    using Consumer.CommonObjects.Logging;
    using CALVONO.Common.Extensions;
    using System;

    public static class EntregadorFactory
    {
        public static INotificationHubHelper CreateNotificationHubHelper(ILogger logger, RequestAddress requestAddress, Func<System.Threading.Tasks.Task<String>> getAccessTokenCallback)
        {
            var result = new NotificationHubHelper(requestAddress)
            {
                Logger = logger,
                GetAccessTokenCallback = getAccessTokenCallback
            };

            return result;
        }
    }
}
