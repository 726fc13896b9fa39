using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Authentication;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Authentication
{
    /// <summary>
    /// Data access for authentication/authorization: Users (for login) and Accesses
    /// (for permission checks). EF Core, no UnitOfWork; reads are AsNoTracking.
    /// </summary>
    internal class AuthenticationRepository : IAuthenticationRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public AuthenticationRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<User?> GetByUsernameAsync(string username)
        {
            // login is case insensitive: compare lower(Username) for both the stored value
            // and the normalized input.
            var normalized = username.Trim().ToLower();
            // Untracked, so a change to the returned User is not persisted through this context.
            return await _dbContext.Users
                .Include(u => u.Contact) // the login flow reads Contact.Name — one round trip
                .AsNoTracking()
                .FirstOrDefaultAsync(u => u.Username.ToLower() == normalized);
        }

        public async Task<bool> HasPermissionAsync(int collaboratorId, int permissionId)
        {
            // EXISTS over Accesses for the given user and permission.
            return await _dbContext.Accesses
                .AsNoTracking()
                .AnyAsync(a => a.UserId == collaboratorId && a.PermissionId == permissionId);
        }
    }
}
