using System.Data.Entity;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Reads the appearance settings (APARENCIA, a single row).
    /// </summary>
    public class AparenciaRepository : EFRepository<ConsumerContext>, IAparenciaRepository
    {
        public AparenciaRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// The logo of the establishment; null when no appearance row or no logo is stored.
        /// </summary>
        public byte[] RetornaLogo()
        {
            return Db.APARENCIA.AsNoTracking().Select(r => r.LOGO).FirstOrDefault();
        }
    }
}
