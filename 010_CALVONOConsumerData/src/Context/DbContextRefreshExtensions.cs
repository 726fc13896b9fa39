using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbContextRefreshExtensions
    {
        /// <summary>
        /// Reloads the entity from the database so values written by another process replace the
        /// cached ones.
        /// </summary>
        public static void RefreshEntity<T>(this DbContext context, T entity) where T : class
        {
            context.Entry(entity).Reload();
        }
    }
}
