/*
 * Adds constructors and change-tracking helpers to the partial Entity Framework context. Each
 * constructor passes null to SetInitializer, so the context never creates or checks the schema.
 * The provider-name constructor also installs the Firebird configuration. The static helpers reset
 * tracked entities without saving: modified entries become Unchanged, added ones are detached and
 * deleted ones are reloaded from the store. SaveChanges wraps validation failures in
 * FormattedDbEntityValidationException.
 */
using Consumer.Db.Firebird;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Utils;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Validation;

namespace CALVONO.Consumer.Data.Context
{
    public partial class ConsumerContext : DbContext
    {
        public ConsumerContext(string connString) : base(connString)
        {
            Database.SetInitializer<ConsumerContext>(null);
        }

        /// <summary>
        /// When contextOwnsConnection is false, disposing the context leaves the connection open
        /// and the caller must dispose it.
        /// </summary>
        public ConsumerContext(DbConnection existingConnection, bool contextOwnsConnection)
        : base(existingConnection, contextOwnsConnection)
        {
            Database.SetInitializer<ConsumerContext>(null);
        }

        public ConsumerContext(string connectionString, string providerName) : base(connectionString)
        {
            Database.SetInitializer<ConsumerContext>(null);
            // providerName is used only for this check, and the base context receives just the
            // connection string. SetConfiguration applies to the whole application domain, not
            // only to this instance.
            if (providerName == FbConstantes.ProviderName)
            {
                DbConfiguration.SetConfiguration(new FbDbConfiguration());
            }
        }

        public static void UndoingChangesDbContextLevel(DbContext context)
        {
            // Unchanged and Detached entries fall through the switch untouched. A Modified entry
            // set to Unchanged keeps its edited property values in memory, because they become the
            // new originals rather than being restored.
            foreach (var entityEntry in context.ChangeTracker.Entries())
                switch (entityEntry.State)
                {
                    case EntityState.Modified:
                        entityEntry.State = EntityState.Unchanged;
                        break;
                    case EntityState.Added:
                        entityEntry.State = EntityState.Detached;
                        break;
                    case EntityState.Deleted:
                        // Reload queries the row again, overwrites the entity's values and marks
                        // it Unchanged, which cancels the pending delete.
                        entityEntry.Reload();
                        break;
                }
        }

        public static void UndoingChangesDbEntityLevel(DbContext context, object entity)
        {
            // Entry does not attach anything, so an entity the context does not track comes back
            // as Detached and matches no case.
            var entityEntry = context.Entry(entity);
            switch (entityEntry.State)
            {
                case EntityState.Modified:
                    entityEntry.State = EntityState.Unchanged;
                    break;
                case EntityState.Added:
                    entityEntry.State = EntityState.Detached;
                    break;
                case EntityState.Deleted:
                    entityEntry.Reload();
                    break;
            }
        }

        public static void RefreshAll(DbContext context)
        {
            // Runs one query per tracked entry and overwrites in-memory values with the stored
            // ones, discarding pending edits.
            foreach (var entityEntry in context.ChangeTracker.Entries())
                entityEntry.Reload();
        }

        /// <summary>
        /// Esta sobreescrita foi feita, pois o EF não tem uma maneira automática de retornar a mensagem
        /// formatada da exception de validação do EF.
        /// </summary>
        public override int SaveChanges()
        {
            try
            {
                // Validation runs inside base.SaveChanges before any SQL is sent. Its exception is
                // replaced by the formatted one built from it, and other exceptions propagate
                // unchanged.
                return base.SaveChanges();
            }
            catch (DbEntityValidationException e)
            {
                throw new FormattedDbEntityValidationException(e);
            }
        }

        /// <summary>
        /// Esta sobreescrita foi feita, pois o EF não tem uma maneira automática de retornar a mensagem
        /// formatada da exception de validação do EF.
        /// </summary>
        public override System.Threading.Tasks.Task<int> SaveChangesAsync()
        {
            try
            {
                return base.SaveChangesAsync();
            }
            catch (DbEntityValidationException e)
            {
                throw new FormattedDbEntityValidationException(e);
            }
        }
    }
}
