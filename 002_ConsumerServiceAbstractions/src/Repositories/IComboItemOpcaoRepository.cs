/*
 * Adds queries by product detail code or combo item code; each Selecionar method takes a pair of
 * codes and returns a single row.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for COMBOITEMOPCAO keyed by int.
    /// </summary>
    public interface IComboItemOpcaoRepository : ICrudRepository<COMBOITEMOPCAO, int>
    {
        IEnumerable<COMBOITEMOPCAO> ListarOpcoesCombo(int codProdutoDetalhe);
        IEnumerable<COMBOITEMOPCAO> ListarOpcoesItem(int codComboItem);
        COMBOITEMOPCAO SelecionarOpcaoCombo(int codProdutoDetalheCombo, int codProdutoDetalhe);
        COMBOITEMOPCAO SelecionarOpcaoComboPorItem(int codComboItem, int codProdutoDetalhe);
        /// <summary>
        /// Maps a set of int codes to an int sequence; the combo item, wizard, wizard option and
        /// label repositories declare the same signature.
        /// </summary>
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
    }
}
