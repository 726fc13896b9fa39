using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>Commands over the catalogue sync queue (FILASINCRONIZACAO).</summary>
    public interface IFilaSincronizacaoCmdRepository : IRepository
    {
        /// <summary>Deletes every entry; returns the rows deleted.</summary>
        int? Limpar();

        /// <summary>
        /// The entry codAtual, or the next one, still under nroMaxTentativa attempts; null when
        /// none qualifies.
        /// </summary>
        int? SelecionarEsteOuProximo(int codAtual, int nroMaxTentativa);
    }
}
