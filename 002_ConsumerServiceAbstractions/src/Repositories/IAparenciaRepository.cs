using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Queries of Aparencia that map to no single entity key.
    /// </summary>
    public interface IAparenciaRepository : IRepository
    {
        byte[] RetornaLogo();
    }
}
