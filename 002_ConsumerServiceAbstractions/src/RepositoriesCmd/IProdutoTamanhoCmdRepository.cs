using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>Commands over the product sizes (PRODUTOTAMANHO) sent to the online catalogue.</summary>
    public interface IProdutoTamanhoCmdRepository : IRepository
    {
        /// <summary>
        /// Stamps the last upload time (ULTIMOENVIOEM) of the given codes; returns the rows
        /// changed, or null when the connection could not be opened.
        /// </summary>
        int? AtualizarEnvios(IEnumerable<int> codigos);
    }
}
