/*
 * Adds a listing of combo items by product detail code and the same codes-in, codes-out pending
 * query declared on the combo option repository.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for COMBOITEM keyed by int.
    /// </summary>
    public interface IComboItemRepository : ICrudRepository<COMBOITEM, int>
    {
        IEnumerable<COMBOITEM> ListarItensCombo(int codProdutoDetalhe);
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
    }
}
