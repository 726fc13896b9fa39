/*
 * A second context that exposes the VWNFCE set and, like the main context, disables schema
 * initialization.
 */
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public class ConsumerContextViews : DbContext
    {
        public virtual DbSet<VWNFCE> VWNFCE { get; set; }

        public ConsumerContextViews(string connString) : base(connString)
        {
            Database.SetInitializer<ConsumerContextViews>(null);
        }
    }
}
