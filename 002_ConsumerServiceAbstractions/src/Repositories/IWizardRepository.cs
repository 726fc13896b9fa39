/*
 * Adds ordering and pending queries to the wizard CRUD contract, with order values typed short
 * throughout.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.ServiceAbstractions.Repositories.WizardModels;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for WIZARD keyed by int.
    /// </summary>
    public interface IWizardRepository : ICrudRepository<WIZARD, int>
    {
        /// <summary>
        /// Takes a batch of code/order pairs and reports the result as one bool.
        /// </summary>
        bool AlterarOrdem(IEnumerable<AjusteOrdem> ajustes);
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
        short SelecionarUltimaOrdem(int codProdutoDetalhe);
    }
}
