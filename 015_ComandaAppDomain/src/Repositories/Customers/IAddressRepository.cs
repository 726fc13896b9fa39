/*
 * Splits address access into a read interface that lists addresses and a write interface that
 * inserts one.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Customers;

public interface IReadOnlyAdrressRepository
{
    Task<List<Address>> GetAddress();
}

public interface IWriteOnlyAdrressRepository
{
    Task InsertAdrress(Address address);
}
