using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for NOTIFICACAOLEITURA keyed by int, with lookups that return only the codes of a
    /// notification's reads.
    /// </summary>
    public interface INotificacaoLeituraRepository : ICrudRepository<NOTIFICACAOLEITURA, int>
    {
        /// <summary>
        /// Lista os códigos das leituras de uma notificação.
        /// </summary>
        /// <param name="codNotificacao">Código da notificação.</param>
        /// <returns>Códigos filtrados.</returns>
        IEnumerable<int> ListarCodigosPorNotificacao(int codNotificacao);
    }
}
