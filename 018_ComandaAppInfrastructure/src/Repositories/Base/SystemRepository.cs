using FirebirdSql.Data.Types;
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace ComandaApp.Infrastructure.Repositories.Base
{
    public class SystemRepository : ISystemRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public SystemRepository(ConsumerDbContext dbContext) { _dbContext = dbContext; }

        /// <summary>
        /// Metodo para buscar a configuração do sistema
        /// </summary>
        /// <returns></returns>
        public async Task<Config> GetConfigurationSystemAsync()
        {
            // Throws when the Configs table is empty. Callers rely on a single configuration row
            // being present.
            return await _dbContext.Configs.AsNoTracking().FirstAsync();
        }

        /// <summary>
        /// Metodo para buscar a configuração local do sistema
        /// </summary>
        /// <returns></returns>
        public async Task<LocalConfig> GetConfiLocalSystemAsync()
        {
            // FirstAsync throws InvalidOperationException when no row matches. Only rows with no
            // KitchenId and a MachineId longer than 20 characters qualify.
            var localConfig = await _dbContext.LocalConfigs.AsNoTracking()
                                                           .Where(x => x.KitchenId == null
                                                                    && x.MachineId.Length > 20)
                                                           .FirstAsync();
            return localConfig;
        }

        /// <summary>
        /// Metodo para buscar a data do servidor
        /// </summary>
        /// <returns></returns>
        public async Task<DateTime> GetServerDateTimeCONFIG()
        {
            
            // The context owns this connection, so it is not disposed here and stays usable by
            // the context afterwards.
            var connection = _dbContext.Database.GetDbConnection();
            
            if (connection.State != System.Data.ConnectionState.Open)
                await connection.OpenAsync();

            await using var command = connection.CreateCommand();
            // Comando compatível com Firebird 4/5 que retorna TIMESTAMP (com time zone)
            command.CommandText = "SELECT CURRENT_TIMESTAMP as DataHora FROM CONFIG";
            if (_dbContext.Database.CurrentTransaction is not null)
                command.Transaction = _dbContext.Database.CurrentTransaction.GetDbTransaction();
            
            // Selecting from CONFIG returns one row per row of that table. ExecuteScalar takes the
            // first, and an empty CONFIG makes the result null, which falls back to the local
            // clock.
            var result = await command.ExecuteScalarAsync();
            
            if (result != null)
            {
                // Firebird 4/5 return a zoned timestamp, while older servers return a plain
                // DateTime. Text that won't parse falls back to the local machine time.
                if (result is FbZonedDateTime zoned) return zoned.DateTime.ToLocalTime();
                if (result is DateTime dt) return dt;
                return DateTime.TryParse(result.ToString(), out var parsed) ? parsed : DateTime.Now;
            }

            return DateTime.Now;
        }
        
        public async Task<DateTime> GetServerDateTime()
        {
            
            // Same query as GetServerDateTimeCONFIG, but rdb$database always holds exactly one
            // row, so a server value is always produced.
            var connection = _dbContext.Database.GetDbConnection();
            
            if (connection.State != System.Data.ConnectionState.Open)
                await connection.OpenAsync();

            await using var command = connection.CreateCommand();
            // Comando compatível com Firebird 4/5 que retorna TIMESTAMP (com time zone)
            command.CommandText = "SELECT CURRENT_TIMESTAMP as DataHora FROM rdb$database";

            // Reutiliza a transação ambiental quando existir
            if (_dbContext.Database.CurrentTransaction is not null)
            {
                // Firebird requires a command on a connection with an open transaction to be bound
                // to it. Without this assignment the command would fail while a UnitOfWork
                // transaction is active.
                command.Transaction = _dbContext.Database.CurrentTransaction.GetDbTransaction();
            }
            var result = await command.ExecuteScalarAsync();
            
            if (result != null)
            {
                if (result is FbZonedDateTime zoned) return zoned.DateTime.ToLocalTime();
                if (result is DateTime dt) return dt;
                return DateTime.TryParse(result.ToString(), out var parsed) ? parsed : DateTime.Now;
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Metodo para buscar a tabela ou comando
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetTableOrCommand()
        {
            // Returns null despite the non-nullable return type when Configs is empty.
            var config = await _dbContext.Configs
                                         .AsNoTracking()
                                         .Select(c => c.TableOrCommand)
                                         .FirstOrDefaultAsync();
            return config!;
        }

        /// <summary>
        /// Metodo para buscar o caixa de um usuário
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<CashRegister> GetCashierByUserIdAsync(int userId)
        {
            // Finds the user's open register, one whose ClosingDate is null. It is tracked, so
            // edits are saved by the next SaveChanges, and null is returned when none is open.
            var cashRegister = await _dbContext.CashRegisters
                                               .FirstOrDefaultAsync(cr => cr.UserId == userId && cr.ClosingDate == null);
            return cashRegister!;
        }

        /// <summary>
        /// Metodo para buscar o caixa de um usuário
        /// </summary>
        /// <param name="cashRegisterId"></param>
        /// <returns></returns>
        public async Task<CashRegister> GetCashierByIdAsync(int cashRegisterId)
        {
            var cashRegister = await _dbContext.CashRegisters
                                               .FirstOrDefaultAsync(cr => cr.Id == cashRegisterId);
            return cashRegister!;
        }

        /// <summary>
        /// Metodo para buscar a configuração de NFCe
        /// </summary>
        /// <returns></returns>
        public async Task<ConfigNfce> GetNfceConfigurationAsync()
        {
            var configNfce = await _dbContext.ConfigNfces
                                             .AsNoTracking()
                                             .FirstOrDefaultAsync();

            return configNfce!;
        }

        /// <summary>
        /// Metodo para buscar a estação e se é da cozinha ou bar
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public Task<Station> GetStationAsync(string station)
        {
            // The name comparison ignores case on both sides. Null is returned when no station
            // matches.
            return _dbContext.Stations.AsNoTracking().FirstOrDefaultAsync(s => s.Name!.ToLower() == station.ToLower())!;
        }

        /// <summary>
        /// Metodo para verificar se um caixa está aberto
        /// </summary>
        /// <param name="cashierId"></param>
        /// <returns></returns>
        public async Task<bool> IsCashierOpenAsync(int cashierId)
        {
            var cashRegister = await _dbContext.CashRegisters
                                               .AsNoTracking()
                                               .FirstOrDefaultAsync(cr => cr.Id == cashierId);
            
            // A missing register, or one whose Id is 0, counts as closed.
            if (cashRegister == null || cashRegister.Id == 0)
                return false;
            
            
            return !cashRegister.ClosingDate.HasValue;
        }

        /// <summary>
        /// Metodo para criar uma operação de caixa
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public async Task CreateCashRegisterOperationAsync(CashRegisterOperation operation)
        {
            // Saves at once, in the same way as MessageQueueRepository.AddAsync.
            await _dbContext.CashRegisterOperations.AddAsync(operation);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Retorna todas as operações de caixa de um caixa específico
        /// </summary>
        /// <param name="cashRegisterId">ID do caixa</param>
        public async Task<List<CashRegisterOperation>> GetOperationsByCashRegisterIdAsync(int cashRegisterId)
        {
            // Soft-deleted operations are left out. Ordering by Id gives the operations in
            // insertion order.
            return await _dbContext.CashRegisterOperations
                                   .Where(o => o.CashRegisterId == cashRegisterId)
                                   .Where(o => o.DeleteDate == null)
                                   .Include(o => o.PaymentMethod)
                                   .AsNoTracking()
                                   .OrderBy(o => o.Id)
                                   .ToListAsync();
        }
    
        public async Task<List<Configuration>> GetConfigurationAsync()
        {
            return await _dbContext.Configurations.AsNoTracking().ToListAsync();
        }

        public Task<CashRegister?> GetCashRegisterByIdAsync(int cashRegisterId)
        {
            return GetCashierByIdAsync(cashRegisterId)!;
        }

        public Task UpdateCashRegisterAsync(CashRegister cashRegister)
        {
            // Marks it modified only; the UnitOfWork saves and commits.
            _dbContext.CashRegisters.Update(cashRegister);
            return Task.CompletedTask;
        }
    }
}
