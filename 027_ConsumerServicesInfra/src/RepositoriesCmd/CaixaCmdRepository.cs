/*
 * Lists caixa movements and history over a plain IDbConnection. Each method builds a command with
 * CaixaQuery and runs it through the base class's select helper, which turns each row into a
 * result with the matching CaixaMap mapper.
 */
using System.Collections.Generic;
using System.Data;
using Consumer.Abstractions.Data.Sql;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class CaixaCmdRepository : CmdRepositoryModel
        , ICaixaCmdRepository
    {
        public CaixaCmdRepository(IDbConnection connection)
            : base(connection) { }

        public IEnumerable<MovimentacaoCaixaItem> ListarMovimentacaoPagamentos(int codCaixa)
        {
            var cmd = CaixaQuery.CreateListagemMovimentacaoPagamentos(codCaixa);
            // Payments and operations come from separate queries and mappers but produce the same
            // MovimentacaoCaixaItem type.
            return ExecutarSelectInterno(cmd, CaixaMap.MapPagamento);
        }

        public IEnumerable<MovimentacaoCaixaItem> ListarMovimentacaoOperacoes(int codCaixa)
        {
            var cmd = CaixaQuery.CreateListagemMovimentacaoOperacoes(codCaixa);
            return ExecutarSelectInterno(cmd, CaixaMap.MapOperacao);
        }

        public IEnumerable<CaixaHistoricoItem> ListarHistorico(CaixaHistoricoFiltroParam filtro)
        {
            // The whole filter object is passed to the query builder, which decides how its fields
            // shape the command.
            var cmd = CaixaQuery.CreateHistorico(filtro);
            return ExecutarSelectInterno(cmd, CaixaMap.MapHistorico);
        }
    }
}
