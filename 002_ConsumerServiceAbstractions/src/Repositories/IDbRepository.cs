using System;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Queries of Db that map to no single entity key.
    /// </summary>
    public interface IDbRepository : IRepository
    {
        DateTime ObterDataHoraServidor();
    }
}
