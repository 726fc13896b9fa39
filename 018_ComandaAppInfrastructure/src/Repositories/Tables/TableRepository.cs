/*
 * Answers table-occupancy queries. Blocked table numbers come from TableBlockeds. Occupied tables
 * come from orders with neither CloseDate nor DeleteDate set. Every query runs without tracking
 * and with CancellationToken.None, so callers cannot cancel it.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Tables;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Tables
{
    public class TableRepository : IReadOnlyTableRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public TableRepository(ConsumerDbContext context)
        {
            _dbContext = context;
        }

        public async Task<List<int>> GetBlockedTableNumbersAsync()
        {
            return await _dbContext.TableBlockeds
                .AsNoTracking()
                .Select(x => x.Number)
                .ToListAsync(CancellationToken.None);                
        }

        /// <summary>
        /// Open orders with no Number, or a Number of zero or less, are excluded. Numbers are not
        /// deduplicated, so two open orders with Number 5 yield 5 twice.
        /// </summary>
        public async Task<List<int>> GetTablesInUseAsync()
        {
            return await _dbContext.Orders
                .AsNoTracking()
                .Where(o =>
                    o.CloseDate == null &&
                    o.DeleteDate == null &&
                    o.Number.HasValue &&
                    o.Number.Value > 0)
                .Select(o => o.Number.Value)
                .ToListAsync(CancellationToken.None); 
        }

        /// <summary>
        /// Same open-order filter and Number ordering as GetAllOpenTablesAsync. It also loads the
        /// creating user with its Contact and the client contact. Orders without a Number are kept.
        /// </summary>
        public async Task<List<Order>> GetAllOpenTablesWithUsersAsync()
        {
            return await _dbContext.Orders
                .AsNoTracking()
                .Include(o => o.OrderTables)
                .Where(o =>
                    o.CloseDate == null &&
                    o.DeleteDate == null)
                .Include(c => c.CreatorUser)
                    .ThenInclude(c => c.Contact)
                .Include(o => o.ClientContact)
                .OrderBy(o => o.Number)
                .ToListAsync(CancellationToken.None); 
        }
    
        /// <summary>
        /// Loads only OrderTables with each open order; no user or contact data is included.
        /// </summary>
        public async Task<List<Order>> GetAllOpenTablesAsync()
        {
            return await _dbContext.Orders
                .AsNoTracking()
                .Include(o => o.OrderTables)
                .Where(o =>
                    o.CloseDate == null &&
                    o.DeleteDate == null)
                .OrderBy(o => o.Number)
                .ToListAsync(CancellationToken.None);
        }
    }
}
