/*
 * Adds contact-scoped queries: a bool existence check by contact code and origin string, and a
 * sequence listing by contact code alone.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CLIENTEINTEGRACAO keyed by int.
    /// </summary>
    public interface IClienteIntegracaoRepository : ICrudRepository<CLIENTEINTEGRACAO, int>
    {
        bool ExisteParaContatoEOrigem(int codContato, string origem);
        IEnumerable<CLIENTEINTEGRACAO> ListarAtivosDoContato(int codContato);
    }
}
