/*
 * Reads User records in two ways. A raw SQL query run through ConfigureDapper lists active users,
 * and EF Core queries on ConsumerDbContext fetch single users with related data eager-loaded.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Infrastructure.Persistence.Extensions;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;


namespace ComandaApp.Infrastructure.Repositories.Users;

public class UserRepository(ConsumerDbContext dbContext, ConfigureDapper dapper) : IReadOnlyUserRepository
{
    private readonly ConsumerDbContext _dbContext = dbContext;
    private readonly ConfigureDapper _dapper = dapper;

    
    public async Task<List<User>> GetUsers()
    {
        // The column aliases match User property names so Dapper can map each row. Only rows whose
        // ATIVO column equals 'S' are returned.
        var query = "SELECT CODIGO as Id, CODIGOCONTATO as ContactId, LOGIN as Username, TIPO as Type, ATIVO as Active FROM USUARIOS WHERE ATIVO = 'S'";
        
        var result = await _dapper.QueryAsync<User>(query);
        
        return result.ToList();
    }
    
    public async Task<User> GetUserByUsername(string username)
    {
        // SingleAsync throws InvalidOperationException when no active user, or more than one, has
        // this username. Accesses is loaded with the user.
        User user = await _dbContext.Users
            .AsNoTracking()
            .Include(u => u.Accesses)
            .SingleAsync(u => u.Username == username && u.Active.Equals('S'));

        return user!;
    }

    public async Task<User> GetUserByUsernameAndId(string username, string id)
    {
        // int.Parse throws FormatException for a non-numeric id, and FirstAsync throws when no row
        // matches. This lookup does not filter on Active and loads Contact rather than Accesses.
        var user = await _dbContext.Users
            .AsNoTracking()
            .Include(x => x.Contact)
            .FirstAsync(user => user.Username.Equals(username) && user.Id.Equals(int.Parse(id)));

        return user;
    }

}
