/*
 * Read-only cash-register queries. Two movement listings take one cash register code, and a
 * history listing is driven by a filter object.
 */
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface ICaixaCmdRepository : IRepository
    {
        /// <summary>
        /// Payments and operations share the MovimentacaoCaixaItem shape.
        /// </summary>
        IEnumerable<MovimentacaoCaixaItem> ListarMovimentacaoPagamentos(int codCaixa);
        
        IEnumerable<MovimentacaoCaixaItem> ListarMovimentacaoOperacoes(int codCaixa);

        IEnumerable<CaixaHistoricoItem> ListarHistorico(CaixaHistoricoFiltroParam filtro);
    }
}
