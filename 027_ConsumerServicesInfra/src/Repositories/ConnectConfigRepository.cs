/*
 * Handles the CONNECTCONFIG record with a full update that marks the entity modified, and a read
 * of the DATABASEID from the first row found.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;
using System.Linq;

namespace Consumer.Services.Infra.Repositories
{
    public class ConnectConfigRepository : EFEntityRepository<CONNECTCONFIG, ConsumerContext>, IConnectConfigRepository
    {
        public ConnectConfigRepository(ConsumerContext context) : 
            base(context)
        {
        }
        public int Atualizar(CONNECTCONFIG entity)
        {
            Db.Entry(entity).State = EntityState.Modified;

            return base.SaveChanges();
        }

        /// <summary>
        /// Reads the first row without tracking and returns its DATABASEID, or null when the table
        /// is empty; with no ordering, which row counts as first is not fixed if there are several.
        /// </summary>
        public string SelecionarId()
        {
            string databaseId = null;
            var entity = dbSet.AsNoTracking().FirstOrDefault();
            if (entity != null)
            {
                databaseId = entity.DATABASEID;
            }
            return databaseId;
        }
    }
}
