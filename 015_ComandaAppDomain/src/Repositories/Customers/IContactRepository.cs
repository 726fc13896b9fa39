/*
 * Splits contact access into reads and writes. Reads go by main phone, email, free-text search or
 * id, and most of them also take a type string. Writes create asynchronously and update
 * synchronously.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Customers;

public interface IReadOnlyContactRepository
{
    Task<Contact?> GetContactByMainPhoneAsync(string phone, string type);
    Task<Contact?> GetContactByEmailAsync(string email, string type);
    Task<List<Contact>> SearchContactAsync(string search);
    Task<Contact?> GetContactByIdAsync(int id, string? type = null);
}

public interface IWriteOnlyContactRepository
{
    Task Create(Contact request);
    void Update(Contact request);
}
