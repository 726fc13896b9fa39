/*
 * Builds the parameterized SQL that lists order history and maps each result row to a
 * PedidoHistoricoInfo. CreateCommand nests three levels: the innermost select joins PEDIDOS to its
 * related tables and derives type, status, customer and address columns; the middle level groups
 * per order to merge duplicate link rows; the outer level joins payments and aggregates them.
 * CriarSubConsulta supplies the date and deletion predicates for the innermost level, and
 * CriarConsultaExterna supplies the status and name predicates for the outer level. All bound
 * parameters are gathered into the one SqlCmd that is returned. Map reads the columns back by the
 * aliases the select defines.
 */
using Consumer.Abstractions.Data.Filters;
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
using CALVONO.Common.Data.Command.Sql;
using CALVONO.Common.Data.Command.Sql.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Consumer.Services.Infra.Commands
{
    /// <summary>
    /// Stateless: both halves of the generator work only on the arguments passed in, so one
    /// instance can serve any number of queries.
    /// </summary>
    public class PedidoHistoricoGenerator : ISqlCmdGenerator<PesquisaPedidoHistoricoParam, PedidoHistoricoInfo>
    {
        /// <summary>
        /// Predicates here use alias p and raw upper-case column names, so they are valid only
        /// inside the innermost select, where PEDIDOS is aliased p.
        /// </summary>
        private static IList<ISqlCmdPredicate> CriarSubConsulta(PesquisaPedidoHistoricoParam param)
        {
            IList<ISqlCmdPredicate> listaPredicado = new List<ISqlCmdPredicate>();
            ISqlCmdParam param4;

            // Both bounds are inclusive and are added together, so one Abertura value always
            // yields a closed range on DATAABERTURA.
            if (param.Abertura != null)
            {
                param4 = new SqlCmdParam("@DataAberturaInicio", param.Abertura.Inicio);
                listaPredicado.Add(new ColumnSqlCmdPredicate("p", "DATAABERTURA", FilterOperators.GreaterThanOrEqual, param4));

                param4 = new SqlCmdParam("@DataAberturaTermino", param.Abertura.Termino);
                listaPredicado.Add(new ColumnSqlCmdPredicate("p", "DATAABERTURA", FilterOperators.LessThanOrEqual, param4));
            }

            // Deleted orders are excluded unless asked for, whatever date range is given.
            if (!param.IncluirExcluidos)
            {
                listaPredicado.Add(new ColumnSqlCmdPredicate("p", "DATADELETE", FilterOperators.IsNull));
            }

            // Under SQL null comparison rules, any Fechamento range keeps out orders whose
            // DATAFECHAMENTO is null, that is, orders still open.
            if (param.Fechamento != null)
            {
                param4 = new SqlCmdParam("@DataFechamentoInicio", param.Fechamento.Inicio);
                listaPredicado.Add(new ColumnSqlCmdPredicate("p", "DATAFECHAMENTO", FilterOperators.GreaterThanOrEqual, param4));

                param4 = new SqlCmdParam("@DataFechamentoTermino", param.Fechamento.Termino);
                listaPredicado.Add(new ColumnSqlCmdPredicate("p", "DATAFECHAMENTO", FilterOperators.LessThanOrEqual, param4));
            }
       

            // Empty when no dates are given and deleted orders are included; CreateCommand then
            // appends nothing after the fixed where condition.
            return listaPredicado;
        }

        /// <summary>
        /// Predicates here use alias pedc and the derived column names, so they filter the grouped
        /// per-order rows of the outer query, after Status and NomeCliente have been computed.
        /// </summary>
        private static IList<ISqlCmdPredicate> CriarConsultaExterna(PesquisaPedidoHistoricoParam param)
        {
            IList<ISqlCmdPredicate> listaPredicado = new List<ISqlCmdPredicate>();
            ISqlCmdParam param4;

            if (param.Status != null )
            {
                // The code FT is not a value the query produces; it expands to both FF and FP, so
                // it matches either of those two derived statuses.
                if (param.Status != "FT")
                {
                    param4 = new SqlCmdParam("@Status", param.Status);
                    listaPredicado.Add(new ColumnSqlCmdPredicate("pedc", "Status", FilterOperators.Equal, param4));
                } else
                { 
                    listaPredicado.Add(new TextSqlCmdPredicate("    pedc.Status in ('FF', 'FP') "));
                }
            }
            if (param.Cliente != null)
            {
                // Matching is case-insensitive containment: a Cliente of "Ana" becomes "%ana%" and
                // is compared against lower(NomeCliente).
                param4 = new SqlCmdParam("@NomeCliente", "%" + param.Cliente.ToLower() + "%");
                listaPredicado.Add(new TextSqlCmdPredicate("    lower(pedc.NomeCliente) like @NomeCliente", param4));
            }
            if (param.Atendente != null)
            {
                param4 = new SqlCmdParam("@NomeColaborador", "%" + param.Atendente.ToLower() + "%");
                listaPredicado.Add(new TextSqlCmdPredicate("    lower(pedc.NomeColaborador) like @NomeColaborador", param4));
            }

            return listaPredicado;
        }

        /// <summary>
        /// Assembles the SQL text in order and collects parameters from each predicate set into
        /// retorno as it goes; the parameter names used by the two helpers are distinct, so they
        /// can share one list.
        /// </summary>
        public ISqlCmd CreateCommand(PesquisaPedidoHistoricoParam param)
        {
            var retorno = new SqlCmd();
            // Only PEDIDOS aliased pedc is given to the filter and ordering helpers, so caller
            // filters and sort columns resolve against the outer pedc row.
            var joins = new List<NameAlias>()
            {
                new NameAlias("PEDIDOS", "pedc"),
            };

            string paginacao = SelectHelper.GetSqlTextPagination(param);
            // Starts false because the outer query has no where clause of its own; it becomes true
            // once an outer predicate has been written.
            var existJoinedWhere = false;

            var text = new StringBuilder();

            text.AppendLine("select ");

            // The pagination fragment has to sit directly after select, before the column list;
            // when it is empty, nothing is written.
            if (!string.IsNullOrEmpty(paginacao))
            {
                text.AppendLine("  " + paginacao + " ");
            }

            text.AppendLine("  pedc.Codigo, pedc.Numero, ");
            text.AppendLine("  pedc.NomeCriador, pedc.NomeColaborador, ");
            text.AppendLine("  pedc.ColaboradorOuAtendentes, pedc.Senha, ");
            text.AppendLine("  pedc.DataAbertura, pedc.DataFechamento, ");
            text.AppendLine("  pedc.ValorTotalItens, pedc.ValorServico, ");
            text.AppendLine("  pedc.ValorEntrega, pedc.ValorIva, ");
            text.AppendLine("  pedc.ValorDesconto, pedc.ValorTroco, ");
            text.AppendLine("  pedc.ValorTotal, pedc.Nota, ");
            text.AppendLine("  pedc.ComentarioAtendimentoQrCode, pedc.Tipo, ");
            text.AppendLine("  pedc.Excluido, pedc.Status, ");
            text.AppendLine("  pedc.NomeCliente, pedc.Telefone, ");
            text.AppendLine("  pedc.Origem, pedc.Observacao, ");
            text.AppendLine("  pedc.ObservacaoPedido, pedc.NomeCupom, ");
            text.AppendLine("  pedc.DescricaoTipoEntrega, pedc.EntregaPrevistaEm, ");
            text.AppendLine("  pedc.Endereco, pedc.Bairro, ");
            text.AppendLine("  pedc.Cidade, pedc.UF, ");
            text.AppendLine("  pedc.DisplayId, pedc.OriginalId, ");
            text.AppendLine("  pedc.NFDataHoraEmissao, pedc.NFSerie, pedc.NFNumero, pedc.NotaEmitida, ");
            // Payment descriptions and till codes are folded into distinct comma-separated lists,
            // and TotalPago sums the payment rows joined at this level; all three are null for an
            // order with no live payments.
            text.AppendLine("  cast(list(distinct fp.DESCRICAO, ', ') as varchar(5000)) as DescricoesFormaPagamento, ");
            text.AppendLine("  cast(list(distinct pg.CODIGOCAIXA, ', ') as varchar(5000)) as CodigosCaixa, ");
            text.AppendLine("  sum(pg.VALOR) as TotalPago, ");
            text.AppendLine("  pedc.ValorOperadorLogistico, pedc.OperadorLogistico, ");
            text.AppendLine("  pedc.UtmSource, pedc.UtmMedium, ");
            text.AppendLine("  pedc.UtmCampaign ");
            text.AppendLine("from ( ");
            text.AppendLine("  select");
            text.AppendLine("  pedc.Codigo, pedc.Numero, ");
            text.AppendLine("  pedc.NomeCriador, pedc.NomeColaborador, ");
            text.AppendLine("  pedc.ColaboradorOuAtendentes, pedc.Senha, ");
            text.AppendLine("  pedc.DataAbertura, pedc.DataFechamento, ");
            text.AppendLine("  pedc.ValorTotalItens, pedc.ValorServico, ");
            text.AppendLine("  pedc.ValorEntrega, pedc.ValorIva, ");
            text.AppendLine("  pedc.ValorDesconto, pedc.ValorTroco, ");
            text.AppendLine("  pedc.ValorTotal, pedc.Nota, ");
            text.AppendLine("  pedc.ComentarioAtendimentoQrCode, pedc.Tipo, ");
            text.AppendLine("  pedc.Excluido, pedc.Status, ");
            text.AppendLine("  pedc.NomeCliente, pedc.Telefone, ");
            text.AppendLine("  pedc.Origem, pedc.Observacao, ");
            text.AppendLine("  pedc.ObservacaoPedido, pedc.NomeCupom, ");
            text.AppendLine("  pedc.DescricaoTipoEntrega, pedc.EntregaPrevistaEm, ");
            text.AppendLine("  pedc.Endereco, pedc.Bairro, ");
            text.AppendLine("  pedc.Cidade, pedc.UF, ");
            // The innermost select can return several rows per order when it has several
            // integration links; this level groups them into one row and lists their distinct ids,
            // for example "A, B".
            text.AppendLine("  cast(list(distinct pedc.DisplayId, ', ') as varchar(5000)) AS DisplayId, ");
            text.AppendLine("  cast(list(distinct pedc.OriginalId, ', ') as varchar(5000)) AS OriginalId, ");
            text.AppendLine("  pedc.NFDataHoraEmissao, pedc.NFSerie, pedc.NFNumero, pedc.NotaEmitida, ");
            text.AppendLine("  pedc.ValorOperadorLogistico, pedc.OperadorLogistico, ");
            text.AppendLine("  pedc.UtmSource, pedc.UtmMedium, ");
            text.AppendLine("  pedc.UtmCampaign ");
            text.AppendLine("  from ");
            text.AppendLine("  ( ");
            text.AppendLine("  select ");
            text.AppendLine("    p.CODIGO, p.NUMERO, ");
            text.AppendLine("    coalesce(cria.NOME, '') as NOMECRIADOR, ");
            text.AppendLine("    coalesce(colab.NOME, '') as NOMECOLABORADOR, ");
            text.AppendLine("    case ");
            // For delivery orders, a missing collaborator gives an empty string; for any other
            // order, a missing collaborator stays null.
            text.AppendLine("      when (p.Numero = 0 and d.CodigoPedido is not null) then coalesce(colab.NOME, '') ");
            text.AppendLine("      else colab.NOME ");
            text.AppendLine("    end as COLABORADOROUATENDENTES, ");
            text.AppendLine("    p.SENHA, ");
            text.AppendLine("    p.DATAABERTURA, p.DATAFECHAMENTO, ");
            text.AppendLine("    coalesce(p.VALORTOTALITENS, 0) as VALORTOTALITENS,");
            text.AppendLine("    coalesce(p.TOTALSERVICO, 0) as VALORSERVICO, ");
            text.AppendLine("    coalesce(p.VALORENTREGA, 0) as VALORENTREGA, ");
            text.AppendLine("    coalesce(p.VALORIVA, 0) as VALORIVA, ");
            text.AppendLine("    coalesce(p.TOTALDESCONTO, 0) as VALORDESCONTO, ");
            text.AppendLine("    coalesce(p.VALORTROCO, 0) as VALORTROCO, ");
            // The stored VALORTOTAL is preferred; when it is null, the total is rebuilt from its
            // parts, for example 100 items + 10 service + 5 delivery + 0 IVA - 15 discount = 100.
            text.AppendLine("    coalesce(VALORTOTAL, cast( coalesce(p.VALORTOTALITENS, 0) + coalesce(p.TOTALSERVICO, 0) + coalesce(p.VALORENTREGA, 0) + coalesce(p.VALORIVA, 0)  - coalesce(p.TOTALDESCONTO, 0) as decimal(16, 4))) as VALORTOTAL, ");
            text.AppendLine("    coalesce(pc.NOTA, 0) as NOTA, ");
            text.AppendLine("    coalesce(pc.COMENTARIO, null) as COMENTARIOATENDIMENTOQRCODE, ");
            text.AppendLine("    case");
            // Cases are checked in order, so Numero -2 and -1 win over the delivery check, and a
            // delivery row only counts when Numero is 0.
            text.AppendLine("      when p.Numero = -2 then 'Caixa' ");
            text.AppendLine("      when p.Numero = -1 then 'Balcao' ");
            text.AppendLine("      when (p.Numero = 0 and d.CodigoPedido is not null) then 'Delivery' ");
            text.AppendLine("      else 'Mesa/Comanda'");
            text.AppendLine("    end as TIPO, ");
            text.AppendLine("    iif(p.DATADELETE is null, 0, 1) as EXCLUIDO, ");
            // Precedence matters: a deleted order is EX even if it was closed, and FF wins over FP
            // when a fiado contact is set; SF needs an open order with ContaSolicitada 'S', and
            // everything else is EA.
            text.AppendLine("    case");
            text.AppendLine("      when p.DATADELETE is not null then 'EX' ");
            text.AppendLine("      when p.CodigoContatoFiado is not null then 'FF' ");
            text.AppendLine("      when p.DataFechamento is not null then 'FP' ");
            text.AppendLine("      when p.DataFechamento is null AND p.ContaSolicitada = 'S' then 'SF' ");
            text.AppendLine("      else 'EA'");
            text.AppendLine("    end as STATUS, ");
            // The name comes from the fiado contact first, then the customer contact, then the
            // delivery record; the phone below follows the same order, keyed on which name is
            // present.
            text.AppendLine("    case ");
            text.AppendLine("      when f.Nome is not null then f.Nome ");
            text.AppendLine("      when cli.Nome is not null then cli.Nome ");
            text.AppendLine("      when d.Nome is not null then d.Nome ");
            text.AppendLine("      else '' ");
            text.AppendLine("    end as NOMECLIENTE, ");
            text.AppendLine("    case");
            text.AppendLine("      when f.Nome is not null then f.FonePrincipal ");
            text.AppendLine("      when cli.Nome is not null then cli.FonePrincipal ");
            text.AppendLine("      when d.Nome is not null then d.FonePrincipal ");
            text.AppendLine("      else '' ");
            text.AppendLine("    end as TELEFONE, ");
            // Orders without an integration provider take the PedidoOrigem description or '';
            // integrated orders take the provider name, falling back to 'DH'.
            text.AppendLine("    iif(oi.PROVIDERORIGIN is null, coalesce(o.DESCRICAO, ''), iif(not dhp.NAME is null, dhp.NAME, 'DH')) as ORIGEM,  ");
            text.AppendLine("    d.OBSERVACAO, p.Nome as OBSERVACAOPEDIDO, ");
            text.AppendLine("    cup.NOME as NOMECUPOM, ");
            text.AppendLine("    te.DESCRICAO as DESCRICAOTIPOENTREGA, ");
            text.AppendLine("    d.EntregaPrevistaEm, ");
            // Address fields come from the delivery record when one exists and from the customer
            // contact otherwise; the concatenation is null if either part is null.
            text.AppendLine("    iif(d.CODIGOPEDIDO is not null, d.ENDERECO || ' ' || d.NUMERO, cli.ENDERECO || ' ' || cli.NUMERO) as ENDERECO, ");
            text.AppendLine("    iif(d.CODIGOPEDIDO is not null, d.BAIRRO, cli.BAIRRO) as BAIRRO, ");
            text.AppendLine("    iif(d.CODIGOPEDIDO is not null, d.CIDADE, cli.CIDADE) as CIDADE, ");
            text.AppendLine("    iif(d.CODIGOPEDIDO is not null, d.UF, cli.UF) as UF, ");
            text.AppendLine("    oi.DisplayId, ");
            // The integration OriginalId is preferred, then the linked MELDANIAPEDIDO guid, and ''
            // when neither exists.
            text.AppendLine("    iif(OriginalId is not null, OriginalId, iif(mdp.CODIGOPEDIDOMELDANIA is not null, mdp.GUIDPEDIDOMELDANIA, '')) as OriginalId, ");
            text.AppendLine("    nf.DATAHORAEMISSAO AS NFDATAHORAEMISSAO, nf.SERIE AS NFSERIE, nf.NUMERO AS NFNUMERO, p.NOTAEMITIDA, ");
            text.AppendLine("    os.\"VALUE\" as ValorOperadorLogistico, ");
            // The operator name is filled only when a live ORDERSHIPPING row exists; otherwise it
            // is '' while ValorOperadorLogistico stays null.
            text.AppendLine("    iif(os.ID is not null, ");
            text.AppendLine("    case os.SUBPROVIDERID ");
            text.AppendLine("    WHEN 1 THEN 'PickNGo' ");
            text.AppendLine("    WHEN 2 THEN 'Logical' ");
            text.AppendLine("    WHEN 3 THEN 'Foody' ");
            text.AppendLine("    ELSE 'iFood' ");
            text.AppendLine("    END, '') AS OperadorLogistico, ");
            text.AppendLine("    utm.SOURCE as UtmSource, utm.MEDIUM as UtmMedium, ");
            text.AppendLine("    utm.CAMPAIGN as UtmCampaign ");
            text.AppendLine("  from PEDIDOS p ");
            text.AppendLine("  left join DELIVERY d on d.CodigoPedido = p.Codigo ");
            text.AppendLine("  left join PedidoCardapio pc on pc.CodigoPedido = p.Codigo ");
            text.AppendLine("  left join PedidoOrigem o on o.Codigo = p.CodigoPedidoOrigem ");
            text.AppendLine("  left join TIPOENTREGA te on te.CODIGO = d.CODIGOTIPOENTREGA ");
            text.AppendLine("  left join CONTATOS cli on cli.Codigo = p.CodigoContatoCliente ");
            text.AppendLine("  left join CONTATOS colab on colab.Codigo = p.CodigoColaborador ");
            text.AppendLine("  left join USUARIOS usu on usu.Codigo = p.CodigoUsuarioCriador ");
            text.AppendLine("  left join CONTATOS cria on cria.Codigo = usu.CodigoContato ");
            text.AppendLine("  left join CONTATOS f on f.Codigo = p.CodigoContatoFiado ");
            text.AppendLine("  left join CUPOM cup on cup.CODIGO = p.CODIGOCUPOM ");
            text.AppendLine("  left join ORDERINTEGRATIONLOCALLINK oill on oill.LOCALORDERID = p.Codigo ");
            text.AppendLine("  left join ORDERINTEGRATION oi on oi.ID = oill.ORDERINTEGRATIONID ");
            text.AppendLine("  left join DELIVERYHUBPROVIDER dhp on dhp.ID = oi.PROVIDERORIGIN ");
            text.AppendLine("  left join MELDANIAPEDIDO mdp on mdp.CODIGOPEDIDOCONSUMER = p.CODIGO ");
            // Only NFCE rows with SITUACAONFCE = 1 are joined; other invoice rows leave the NF
            // columns null.
            text.AppendLine("  left join NFCE nf ON nf.PEDIDO = p.CODIGO AND nf.SITUACAONFCE = 1 ");
            // Soft-deleted shipping rows are ignored, so only shipping with a null DELETEDAT
            // affects the operator columns.
            text.AppendLine("  left join ORDERSHIPPING os on os.LOCALORDERID = p.CODIGO and os.DELETEDAT is null ");
            text.AppendLine("  left join PEDIDOUTM utm on utm.CODIGOPEDIDO = p.CODIGO ");

            text.AppendLine("  where ");
            // This fixed condition opens the where clause, so every predicate from
            // CriarSubConsulta must be appended as a continuation of it.
            text.AppendLine("    p.TAG not in ('M-NV', 'M-C') ");

            var subConsultaPredicates = CriarSubConsulta(param);
            if (subConsultaPredicates.Count > 0)
            {
                // Passed true because a where clause has already been written for this level.
                var subConsultaPredicateSqlCmd = subConsultaPredicates.CreateSqlCondition(true);

                if (subConsultaPredicateSqlCmd != null)
                {
                    text.AppendLine(subConsultaPredicateSqlCmd.SqlText);
                    retorno.Parameters.AddRange(subConsultaPredicateSqlCmd.Parameters);
                }
            }

            // Every non-aggregated column of the middle select must appear in this group by;
            // DisplayId and OriginalId are left out because they are aggregated.
            text.AppendLine("  ) pedc ");
            text.AppendLine("  group by ");
            text.AppendLine("  pedc.Codigo, pedc.Numero,  ");
            text.AppendLine("  pedc.NomeCriador, pedc.NomeColaborador,  ");
            text.AppendLine("  pedc.ColaboradorOuAtendentes, pedc.Senha,  ");
            text.AppendLine("  pedc.DataAbertura, pedc.DataFechamento,  ");
            text.AppendLine("  pedc.ValorTotalItens, pedc.ValorServico,  ");
            text.AppendLine("  pedc.ValorEntrega, pedc.ValorIva,  ");
            text.AppendLine("  pedc.ValorDesconto, pedc.ValorTroco,  ");
            text.AppendLine("  pedc.ValorTotal, pedc.Nota,  ");
            text.AppendLine("  pedc.ComentarioAtendimentoQrCode, pedc.Tipo,  ");
            text.AppendLine("  pedc.Excluido, pedc.Status,  ");
            text.AppendLine("  pedc.NomeCliente, pedc.Telefone,  ");
            text.AppendLine("  pedc.Origem, pedc.Observacao,  ");
            text.AppendLine("  pedc.ObservacaoPedido, pedc.NomeCupom,  ");
            text.AppendLine("  pedc.DescricaoTipoEntrega, pedc.EntregaPrevistaEm, ");
            text.AppendLine("  pedc.Endereco, pedc.Bairro, ");
            text.AppendLine("  pedc.Cidade, pedc.UF, ");
            text.AppendLine("  pedc.NFDataHoraEmissao, pedc.NFSerie, pedc.NFNumero, pedc.NotaEmitida, ");
            text.AppendLine("  pedc.ValorOperadorLogistico, pedc.OperadorLogistico, ");
            text.AppendLine("  pedc.UtmSource, pedc.UtmMedium,  ");
            text.AppendLine("  pedc.UtmCampaign ");
            text.AppendLine(") pedc ");
            // Deleted payments are kept out in the join condition rather than in a where clause,
            // so an order with no live payment still yields one row.
            text.AppendLine("  left join Pagamentos pg on pg.CODIGOPEDIDO = pedc.CODIGO and pg.DATADELETE is null ");
            text.AppendLine("  left join FORMASPAGAMENTO fp on fp.CODIGO = pg.CODIGOFORMAPAGAMENTO ");

            var consultaExternaPredicates = CriarConsultaExterna(param);
            if (consultaExternaPredicates.Count > 0)
            {
                // Passed existJoinedWhere, still false here, because the outer query has no where
                // clause of its own yet.
                var consultaExternaPredicateSqlCmd = consultaExternaPredicates.CreateSqlCondition(existJoinedWhere);

                if (consultaExternaPredicateSqlCmd != null)
                {
                    text.AppendLine(consultaExternaPredicateSqlCmd.SqlText);
                    retorno.Parameters.AddRange(consultaExternaPredicateSqlCmd.Parameters);
                }

                // Set after the outer predicates so that caller filters are appended as a
                // continuation of the same where clause.
                existJoinedWhere = true;
            }

            if (param.Filters?.Count > 0)
            {
                // Caller filters are resolved through the joins list and their parameters are
                // added after the predicate parameters.
                var filterSqlCmd = param.Filters.CreateSqlCondition(joins, existJoinedWhere);

                if (filterSqlCmd != null)
                {
                    text.AppendLine(filterSqlCmd.SqlText);
                    retorno.Parameters.AddRange(filterSqlCmd.Parameters);
                }
            }
            // Collapses the per-payment rows back to one row per order; DisplayId and OriginalId
            // are grouped here because they are plain columns at this level.
            text.AppendLine("group by ");
            text.AppendLine("  pedc.Codigo, pedc.Numero, ");
            text.AppendLine("  pedc.NomeCriador, pedc.NomeColaborador, ");
            text.AppendLine("  pedc.ColaboradorOuAtendentes, pedc.Senha, ");
            text.AppendLine("  pedc.DataAbertura, pedc.DataFechamento, ");
            text.AppendLine("  pedc.ValorTotalItens, pedc.ValorServico, ");
            text.AppendLine("  pedc.ValorEntrega, pedc.ValorIva, ");
            text.AppendLine("  pedc.ValorDesconto, pedc.ValorTroco, ");
            text.AppendLine("  pedc.ValorTotal, pedc.Nota, ");
            text.AppendLine("  pedc.ComentarioAtendimentoQrCode, pedc.Tipo, ");
            text.AppendLine("  pedc.Excluido, pedc.Status, ");
            text.AppendLine("  pedc.NomeCliente, pedc.Telefone, ");
            text.AppendLine("  pedc.Origem, pedc.Observacao, ");
            text.AppendLine("  pedc.ObservacaoPedido, pedc.NomeCupom, ");
            text.AppendLine("  pedc.DescricaoTipoEntrega, pedc.EntregaPrevistaEm, ");
            text.AppendLine("  pedc.Endereco, pedc.Bairro, ");
            text.AppendLine("  pedc.Cidade, pedc.UF, pedc.DisplayId, pedc.OriginalId, ");
            text.AppendLine("  pedc.NFDataHoraEmissao, pedc.NFSerie, pedc.NFNumero, pedc.NotaEmitida, ");
            text.AppendLine("  pedc.ValorOperadorLogistico, pedc.OperadorLogistico, ");
            text.AppendLine("  pedc.UtmSource, pedc.UtmMedium, ");
            text.AppendLine("  pedc.UtmCampaign ");


            if (param.Orders?.Count > 0)
            {
                // Ordering goes last, after the group by, and is resolved against the pedc alias.
                string txtOrder = SelectHelper.CreateSqlOrder(joins, param.Orders, true);
                text.AppendLine(txtOrder);
            }

            retorno.SqlText = text.ToString();

            return retorno;
        }
       
        /// <summary>
        /// Reads each column by the alias CreateCommand gives it, so renaming an alias in the SQL
        /// requires the same change here.
        /// </summary>
        public PedidoHistoricoInfo Map(IDataReader reader)
        {
            var retorno = new PedidoHistoricoInfo();
            retorno.Codigo = reader["Codigo"].ToInt32();
            // Object.ToString on a DBNull value gives an empty string, so the string fields below
            // become "" rather than null when the column is null.
            retorno.Numero = reader["Numero"].ToInt32OrNull();
            retorno.NomeUsuarioCriador = reader["NomeCriador"].ToString();
            retorno.NomeColaborador = reader["NomeColaborador"].ToString();
            retorno.Senha = reader["Senha"].ToInt32OrNull();
            retorno.AbertoEm = reader["DataAbertura"].ToDateTime();
            retorno.FechadoEm = reader["DataFechamento"].ToDateTimeOrNull();
            retorno.ValorTotalItens = reader["ValorTotalItens"].ToDecimalOrNull();
            retorno.ValorServico = reader["ValorServico"].ToDecimalOrNull();
            retorno.ValorEntrega = reader["ValorEntrega"].ToDecimalOrNull();
            retorno.ValorIva = reader["ValorIva"].ToDecimalOrNull();
            retorno.ValorDesconto = reader["ValorDesconto"].ToDecimalOrNull();
            retorno.ValorTroco = reader["ValorTroco"].ToDecimalOrNull();
            retorno.ValorTotal = reader["ValorTotal"].ToDecimalOrNull();
            // Safe as a non-nullable read because the query coalesces NOTA to 0.
            retorno.Nota = reader["Nota"].ToInt32();
            retorno.ComentarioAtendimentoQrCode = reader["ComentarioAtendimentoQrCode"].ToString();
            retorno.Tipo = reader["Tipo"].ToString();
            // EXCLUIDO is produced as 0 or 1 by the iif in the innermost select.
            retorno.Excluido = reader["Excluido"].ToBoolean();
            retorno.Status = reader["Status"].ToString();
            retorno.NomeCliente = reader["NomeCliente"].ToString();
            retorno.Telefone = reader["Telefone"].ToString();
            retorno.Origem = reader["Origem"].ToString();
            // The delivery observation goes to ObservacaoDelivery, and the order's own Nome
            // column, aliased ObservacaoPedido, goes to Observacao.
            retorno.ObservacaoDelivery = reader["Observacao"].ToString();
            retorno.Observacao = reader["ObservacaoPedido"].ToString();
            retorno.NomeCupom = reader["NomeCupom"].ToString();
            retorno.DescricaoTipoEntrega = reader["DescricaoTipoEntrega"].ToString();
            retorno.EntregaPrevistaEm = reader["EntregaPrevistaEm"].ToDateTimeOrNull();
            retorno.Endereco = reader["Endereco"].ToString();
            retorno.Bairro = reader["Bairro"].ToString();
            retorno.Cidade = reader["Cidade"].ToString();
            retorno.UF = reader["UF"].ToString();
            retorno.DisplayId = reader["DisplayId"].ToString();
            retorno.OriginalId = reader["OriginalId"].ToString();

            // These three come from the outer payment aggregation, so an order without payments
            // gets empty strings and a null TotalPago.
            retorno.DescricoesFormaPagamento = reader["DescricoesFormaPagamento"].ToString();
            retorno.CodigosCaixa = reader["CodigosCaixa"].ToString();
            retorno.TotalPago = reader["TotalPago"].ToDecimalOrNull();

            retorno.NFNumero = reader["NFNumero"].ToString();
            retorno.NFSerie = reader["NFSerie"].ToString();
            retorno.NotaEmitida = reader["NotaEmitida"].ToString();
            retorno.NFDataHoraEmissao = reader["NFDataHoraEmissao"].ToDateTimeOrNull();

            retorno.OperadorLogistico = reader["OperadorLogistico"].ToString();
            retorno.ValorOperadorLogistico = reader["ValorOperadorLogistico"].ToDecimalOrNull();

            retorno.UtmSource = reader["UtmSource"].ToString();
            retorno.UtmMedium = reader["UtmMedium"].ToString();
            retorno.UtmCampaign = reader["UtmCampaign"].ToString();

            return retorno;
        
        }
    }
}
