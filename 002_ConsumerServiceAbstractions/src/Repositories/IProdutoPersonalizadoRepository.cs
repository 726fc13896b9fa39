using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTOPERSONALIZADO keyed by int; lists only records whose size is active.
    /// </summary>
    public interface IProdutoPersonalizadoRepository : ICrudRepository<PRODUTOPERSONALIZADO, int>
    {
        /// <summary>
        /// Listar todas as configuracoes personalizadas que possuem o tamanho ativo
        /// </summary>
        IEnumerable<PRODUTOPERSONALIZADO> ListarComTamanhoAtivo(bool somentePersonalizavel);

        /// <summary>
        /// Of the given codes, those not yet sent to the online catalogue.
        /// </summary>
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
    }
}
