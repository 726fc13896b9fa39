/*
 * Reads and stages customer addresses through the injected EF Core context. Reads skip
 * soft-deleted rows and return untracked entities. Inserts are only added to the context and reach
 * the database when that context's changes are saved.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Customers
{
    public class AddressRepository : IWriteOnlyAdrressRepository, IReadOnlyAdrressRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public AddressRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }


        public async Task<List<Address>> GetAddress()
        {
            return await _dbContext.Addresses.AsNoTracking().Where(x=> !x.DeleteDate.HasValue).ToListAsync();
        }

        public Task InsertAdrress(Address address)
        {
            return _dbContext.Addresses.AddAsync(address).AsTask();
        }
    }
}
