/*
 * Walks an exception and its InnerException chain and returns the first
 * IntegracaoDesconectadaException found. It returns null when none appears or the input is null.
 */
using DeliveryIntegration.Domain.Models;

using System;

namespace Quavodor.Services.PedidoOnline
{
    public static class DesconexaoDeliveryHub
    {
        public static IntegracaoDesconectadaException Obter(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is IntegracaoDesconectadaException integrationEx)
                    return integrationEx;
            }

            return null;
        }
    }
}
