using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// What the order services do with a Firebird failure before they retry: a full connection pool
    /// is cleared so the retry gets a fresh connection.
    /// </summary>
    internal static class ServiceUnitFbExtensions
    {
        public static IExecutionResponse HandleFbException(this ServiceUnit self, OrigemOperacao origem, Exception ex)
        {
            return DbErrorHandler.TryClearPool(ex);
        }
    }
}
