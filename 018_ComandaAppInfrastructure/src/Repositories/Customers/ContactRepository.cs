/*
 * Adds, updates and looks up contacts in the ConsumerDbContext. Create and Update only stage
 * changes in the context, because no method here calls SaveChanges. Every lookup runs untracked
 * and returns null, or an empty list, when nothing matches.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Customers;

public class ContactRepository(ConsumerDbContext dbContext) : IWriteOnlyContactRepository, IReadOnlyContactRepository
{
    private readonly ConsumerDbContext _dbContext = dbContext;

    public async Task Create(Contact request)
    {
        await _dbContext.Contacts.AddAsync(request);
    }

    /// <summary>
    /// Update marks the whole entity as modified, so an untracked contact from the lookups below
    /// can be passed straight in.
    /// </summary>
    public void Update(Contact request)
    {
        _dbContext.Contacts.Update(request);
    }

    public async Task<Contact> GetContactByMainPhoneAsync(string phone, string type)
    {
        return await _dbContext.Contacts
            .AsNoTracking()
            .Where(x => x.Type == type && x.MainPhone == phone)
            .FirstOrDefaultAsync();
    }

    public async Task<Contact> GetContactByEmailAsync(string email, string type)
    {
        return await _dbContext.Contacts
            .AsNoTracking()
            .Where(x => x.Type == type && x.Email.ToLower() == email.ToLower())
            .FirstOrDefaultAsync();
    }

    public async Task<List<Contact>> SearchContactAsync(string search)
    {
        return await _dbContext.Contacts
            .AsNoTracking()
            .Where(x => x.Name.Contains(search) && x.Type == "CF")
            .ToListAsync();
    }

    public async Task<Contact> GetContactByIdAsync(int id, string type = null)
    {
        // With a type, the id must also match that type. Otherwise the id alone decides.
        if(type != null)
            return await _dbContext.Contacts
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == id && type == x.Type);

        return await _dbContext.Contacts
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == id);
    }
}
