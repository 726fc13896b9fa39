/*
 * Builds SQL for a per-database identity record and for sync tracking across many tables. The
 * DatabaseId pair reads and rewrites ConnectConfig. The pending query counts, per table, the rows
 * whose VERSAOSINC is null or differs from VERSAOREG. The reset command nulls VERSAOSINC in one
 * named table, so every row of that table counts as pending the next time the pending query runs.
 * Nothing is executed here; each method returns a command object for a caller to run.
 */
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Sql;
using Consumer.Abstractions.Data.Sql;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class ConnectQuery
    {
        /// <summary>
        /// Reads DatabaseId with no filter, so every ConnectConfig row is returned and the caller
        /// chooses which value to use.
        /// </summary>
        public static SqlExecData<Abstractions.Data.Sql.ISqlCmdParam> CreateSelecaoDbID()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select ");
            sql.Append("  DatabaseId ");
            sql.Append("from ConnectConfig ");

            return new SqlExecData<Abstractions.Data.Sql.ISqlCmdParam>(sql.ToString());
        }

        /// <summary>
        /// With no where clause this overwrites DatabaseId on every ConnectConfig row.
        /// DatabaseCreation is stamped from the database server's clock through CURRENT_TIMESTAMP,
        /// not from a value passed in.
        /// </summary>
        public static SqlExecData<FbParameter> CreateAtualizacaoDbID(Guid dbid)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("update ConnectConfig set ");
            sql.Append("  DatabaseId = @DatabaseId, ");
            sql.Append("  DatabaseCreation = CURRENT_TIMESTAMP ");

            // The Guid is bound as text; Guid.ToString() with no format gives the 36-character
            // lowercase hyphenated form, so that is what the column receives and what
            // CreateSelecaoDbID later reads back.
            FbParameter dbidParam = new FbParameter("@DatabaseId", dbid.ToString());

            return new SqlExecData<FbParameter>(sql.ToString())
            {
                Parameters = { dbidParam }
            };
        }

        /// <summary>
        /// Chains one aggregate select per table with union all, each giving a label and a pending
        /// count. Each branch uses count with no group by, so it yields exactly one row even when
        /// nothing matches, with a count of 0. The result therefore always has one row per branch.
        /// </summary>
        public static SqlExecData<Abstractions.Data.Sql.ISqlCmdParam> CreateSelecaoPendencias()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select ");
            // Tabela holds a display label, not the table name. Several labels differ from the
            // table they read: Categoria comes from ETIQUETAS, and Cliente and Colaborador both
            // come from CONTATOS. A label therefore does not name the table to pass to
            // CreateMudancaZerarSincronizacao.
            sql.Append("  'Config' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CONFIG ");
            sql.Append("where ");
            // A row is pending when it was never synced (VERSAOSINC is null) or its synced version
            // differs from the registered one. For example, VERSAOSINC 3 with VERSAOREG 5 counts,
            // and 5 with 5 does not. Null with null counts through the first test, even though
            // coalesce alone would compare 0 with 0. VERSAOSINC 0 with VERSAOREG null does not
            // count, because both sides coalesce to 0.
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Caixa' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CAIXA ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Caixa Operação' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CAIXAOPERACAO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Campanha' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CAMPANHA ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Campanha - Contato' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CAMPANHACONTATO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Campanha - Extrato' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CAMPANHAEXTRATO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Categoria' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            // The label Categoria is reported from the ETIQUETAS table, not from a table of that
            // name.
            sql.Append("from ETIQUETAS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Categoria da Conta' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CATEGORIACONTAS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Cliente Origem' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CLIENTEORIGEM ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Cliente' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CONTATOS ");
            sql.Append("where ");
            // Contacts share one table and are split by TIPO: 'CF' rows are reported as Cliente
            // and 'AA' rows as Colaborador. Rows with any other TIPO are counted by no branch.
            sql.Append("  TIPO = 'CF' and ");
            // The parentheses are needed because and binds tighter than or in SQL. Without them
            // the TIPO filter would apply only to the null test, and every CONTATOS row with
            // differing versions would be counted whatever its TIPO.
            sql.Append("  ( ");
            sql.Append("    VERSAOSINC is null or ");
            sql.Append("    coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");
            sql.Append("  ) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Colaborador' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CONTATOS ");
            sql.Append("where ");
            // Uses the same grouped condition as the Cliente branch, filtered to TIPO 'AA'.
            sql.Append("  TIPO = 'AA' and ");
            sql.Append("  ( ");
            sql.Append("    VERSAOSINC is null or ");
            sql.Append("    coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");
            sql.Append("  ) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Conta Bancária' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            // Each remaining branch repeats the same pending test on a single table with no extra
            // filter.
            sql.Append("from CONTASBANCARIAS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Conta Corrente - Fiado' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CONTACORRENTE ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Contas à Pagar' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from CONTASPAGAR ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Cozinha' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from COZINHAS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Formas de Pagamento' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from FORMASPAGAMENTO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Fornecedor' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from FORNECEDORES ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Operadora de Cartão' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from OPERADORACARTAO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Pagamento' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PAGAMENTOS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Pedido' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PEDIDOS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Itens do Pedido' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from ITENSPEDIDO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Produto' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PRODUTOS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Produto Detalhes' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PRODUTODETALHE ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Produto Personalizado' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PRODUTOPERSONALIZADO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Produto Tamanho' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PRODUTOTAMANHO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Promoção' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PROMOCAO ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Promoção Agenda' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PROMOCAOAGENDA ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Promoção Produto' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from PROMOCAOPRODUTODETALHE ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Taxa de Entrega' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from TAXAENTREGA ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            sql.Append("union all ");
            sql.Append("select ");
            sql.Append("  'Usuário' as Tabela, ");
            sql.Append("  count(1) as QuantidadePendente ");
            sql.Append("from USUARIOS ");
            sql.Append("where ");
            sql.Append("  VERSAOSINC is null or ");
            sql.Append("  coalesce(VERSAOSINC, 0) <> coalesce(VERSAOREG, 0) ");

            // No parameters are attached, because the labels and TIPO codes are literals in the
            // text.
            return new SqlExecData<Abstractions.Data.Sql.ISqlCmdParam>(sql.ToString());
        }

        /// <summary>
        /// Clears VersaoSinc on every row of the given table, so CreateSelecaoPendencias afterwards
        /// counts all of that table's rows as pending. It returns an ISqlCmd rather than the
        /// SqlExecData used by the other methods here.
        /// </summary>
        public static ISqlCmd CreateMudancaZerarSincronizacao(string tabela)
        {
            // A table name cannot be bound as a parameter, so it is checked against an identifier
            // pattern before concatenation: a letter or underscore first, then letters, digits,
            // underscores or $. For example, CONTATOS passes, while "CONTATOS; delete" fails on
            // the space and throws ArgumentException. A null or empty name skips the check.
            if (!string.IsNullOrEmpty(tabela) && !Regex.IsMatch(tabela, "^[A-Za-z_][A-Za-z0-9_$]*$"))
            {
                throw new ArgumentException("Nome de tabela inválido.", nameof(tabela));
            }

            StringBuilder str = new StringBuilder();
            // A null or empty tabela is concatenated as empty text, which leaves no table name
            // between update and set.
            str.Append("update " + tabela + " set VersaoSinc = null;");

            return new SqlCmd(str.ToString());
        }
    }
}
