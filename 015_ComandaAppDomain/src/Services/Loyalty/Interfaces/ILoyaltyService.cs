using System.Threading.Tasks;
using ComandaApp.Domain.Models.Auxiliary;

namespace ComandaApp.Domain.Services.Loyalty.Interfaces;

/// <summary>
/// Loyalty runs per order and per contact. reprocessOrder recalculates points for an order that was
/// already processed.
/// </summary>
public interface ILoyaltyService
{
    /// <summary>
    /// Processa uma campanha de fidelidade para um pedido específico
    /// </summary>
    /// <param name="orderId">ID do pedido</param>
    /// <param name="reprocessOrder">Reprocessa o pedido</param>
    /// <returns>LoyaltyOrderResult que possui os dados do cliente com a quantidade de compras daquele pedido, quantidade de compras necessárias para obter o brinde</returns>
    Task<LoyaltyOrderResult> ProcessLoyaltyPoints(int orderId, bool reprocessOrder = false);

    /// <summary>
    /// Verifica se o cliente possui pontos ou saldo suficiente para resgate de fidelidade por compras ou cashback
    /// </summary>
    Task<bool> VerifyPointsForRedemption(int contactId);

    /// <summary>
    /// Consulta o saldo de cashback do cliente pelo ID
    /// </summary>
    Task<decimal> GetCashbackBalance(int contactId);
}
