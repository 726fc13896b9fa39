/*
 * Saves edits to CONFIG entities by marking them modified and committing through the inherited
 * repository.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;

namespace Consumer.Services.Infra.Repositories
{
    public class ConfigRepository : EFEntityRepository<CONFIG, ConsumerContext>, IConfigRepository
    {
        public ConfigRepository(ConsumerContext context) : 
            base(context)
        {
        }
        public int Atualizar(CONFIG entity)
        {
            // Also works for an entity read untracked or elsewhere: EF attaches it and sends every
            // column in the update.
            Db.Entry(entity).State = EntityState.Modified;

            return base.SaveChanges();
        }
    }
}
