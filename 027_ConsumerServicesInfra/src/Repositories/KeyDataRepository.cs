/*
 * Stores and clears KEYDATA: Inserir adds one entity and commits through the repository base,
 * while Limpar deletes a row directly through the context.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;
using System.Linq;

namespace Consumer.Services.Infra.Repositories
{
    public class KeyDataRepository : EFEntityRepository<KEYDATA, ConsumerContext>, IKeyDataRepository
    {
        public KeyDataRepository(ConsumerContext context) : 
            base(context)
        {
        }
        public int Inserir(KEYDATA entity)
        {
            Db.Entry(entity).State = EntityState.Added;

            return base.SaveChanges();
        }
        public void Limpar()
        {
            // Only the first row returned is removed, so a table holding several rows keeps the
            // rest; on an empty table, this does nothing.
            KEYDATA keyData = Db.KEYDATA.FirstOrDefault();
            if (keyData != null)
            {
                Db.KEYDATA.Remove(keyData);
                Db.SaveChanges();
            }   
        }
    }
}
