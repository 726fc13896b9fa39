using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Base;

/// <summary>
/// Reads system-wide settings, server time and cash register state. Lookups ending in "?" return
/// null when nothing matches.
/// </summary>
public interface ISystemRepository
{
    Task<List<Configuration>> GetConfigurationAsync();
    Task<Config?> GetConfigurationSystemAsync();
    Task<LocalConfig?> GetConfiLocalSystemAsync();
    Task<DateTime> GetServerDateTimeCONFIG();
    Task<DateTime> GetServerDateTime();
    Task<string> GetTableOrCommand();
    Task<CashRegister?> GetCashierByUserIdAsync(int userId);
    Task<CashRegister?> GetCashierByIdAsync(int cashRegisterId);
    Task<ConfigNfce?> GetNfceConfigurationAsync();
    Task<Station?> GetStationAsync(string station);
    Task<bool> IsCashierOpenAsync(int cashierId);

    // Novos métodos para fechamento de caixa
    /// <summary>
    /// Obtém o registro de caixa pelo ID
    /// </summary>
    Task<CashRegister?> GetCashRegisterByIdAsync(int cashRegisterId);

    /// <summary>
    /// Atualiza o registro de caixa (SEM salvar - UnitOfWork faz o commit)
    /// </summary>
    Task UpdateCashRegisterAsync(CashRegister cashRegister);

    /// <summary>
    /// Cria uma operação de caixa (SEM salvar - UnitOfWork faz o commit)
    /// </summary>
    Task CreateCashRegisterOperationAsync(CashRegisterOperation operation);
    Task<List<CashRegisterOperation>> GetOperationsByCashRegisterIdAsync(int cashRegisterId);

}
