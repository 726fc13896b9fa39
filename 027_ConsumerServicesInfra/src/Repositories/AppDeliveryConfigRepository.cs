using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for the delivery-app settings of each machine (APPDELIVERYCONFIG), keyed by
    /// MAQUINAID. Only one machine should run the delivery integration online at a time, so the
    /// lookups of "other machines" skip deleted rows and the given machine. Rows come back tracked
    /// so callers can change and save them.
    /// </summary>
    public class AppDeliveryConfigRepository : EFCrudRepository<APPDELIVERYCONFIG, string, ConsumerContext>, IAppDeliveryConfigRepository
    {
        public AppDeliveryConfigRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<APPDELIVERYCONFIG, bool>> GetExpression(string id)
        {
            return r => r.MAQUINAID == id;
        }

        public APPDELIVERYCONFIG Selecionar(string maquinaId)
        {
            return Db.APPDELIVERYCONFIG.FirstOrDefault(r => r.MAQUINAID == maquinaId && r.DATADELETE == null);
        }

        public IEnumerable<APPDELIVERYCONFIG> SelecionarOutrasMaquinas(string maquinaId)
        {
            return Db.APPDELIVERYCONFIG.Where(r => r.MAQUINAID != maquinaId && r.DATADELETE == null).ToList();
        }

        public IEnumerable<APPDELIVERYCONFIG> SelecionarOutrasMaquinasOnline(string maquinaId)
        {
            return Db.APPDELIVERYCONFIG.Where(r => r.MAQUINAID != maquinaId && r.DATADELETE == null && r.ONLINE).ToList();
        }

        public bool VerificarOutrasMaquinasOnline(string maquinaId)
        {
            return Db.APPDELIVERYCONFIG.Any(r => r.MAQUINAID != maquinaId && r.DATADELETE == null && r.ONLINE);
        }
    }
}
