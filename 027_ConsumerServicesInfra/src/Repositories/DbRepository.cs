using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Queries about the database server itself.</summary>
    public class DbRepository : EFRepository<ConsumerContext>, IDbRepository
    {
        public DbRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>The server's current date and time, so every machine stamps with one clock.</summary>
        public DateTime ObterDataHoraServidor()
        {
            return Db.Database.SqlQuery<DateTime>("select current_timestamp from rdb$database").First();
        }
    }
}
