using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CRMCAMPANHAENVIO keyed by int.
    /// </summary>
    public interface ICrmCampanhaEnvioRepository : ICrudRepository<CRMCAMPANHAENVIO, int>
    {
        int ContarEnviado(int codCampanha);
    }
}
