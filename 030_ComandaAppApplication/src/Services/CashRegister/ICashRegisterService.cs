/*
 * Cash register operations for a user: read the current register, open one with an initial balance
 * and an observation, close it with an optional informed final balance and admin credentials, and
 * list its movements.
 */
using ComandaApp.Contracts.Responses.CashRegister;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.CashRegister;

public interface ICashRegisterService
{
    Task<CurrentCashRegisterResponse> GetCurrentAsync(User user);
    Task<CashRegisterResponse> OpenAsync(decimal initialBalance, string observation, User user);
    Task<CashRegisterResponse> CloseAsync(decimal? informedFinalBalance, string adminUsername, string adminPassword, User user);
    Task<List<CashRegisterMovementResponse>> GetMovementsAsync(User user);
}
