/*
 * Persists changes to a CONFIGNFCE entity through the inherited entity repository, with no
 * key-based lookup of its own.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;

namespace Consumer.Services.Infra.Repositories
{
    public class ConfigNfceRepository : EFEntityRepository<CONFIGNFCE, ConsumerContext>, IConfigNfceRepository
    {
        public ConfigNfceRepository(ConsumerContext context) : 
            base(context)
        {
        }

        public int Atualizar(CONFIGNFCE entity)
        {
            // Setting the state to Modified attaches a detached entity and flags every property,
            // so the whole row is written, including values loaded without tracking.
            Db.Entry(entity).State = EntityState.Modified;

            return base.SaveChanges();
        }
    }
}
