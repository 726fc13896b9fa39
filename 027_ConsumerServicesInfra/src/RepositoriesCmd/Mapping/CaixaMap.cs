/*
 * Turns the current row of an IDataReader into cash-register models; the caller must already have
 * advanced the reader to a row. MapPagamento and MapOperacao both yield MovimentacaoCaixaItem from
 * different result shapes. Payment rows carry order data and never a Saida or CodigoCaixaOperacao.
 * Operation rows carry Tipo, Saida and CodigoCaixaOperacao and never order data. MapHistorico
 * builds one cash-session summary, deriving its open or closed status from the closing date.
 */
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using CALVONO.Common;
using System;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class CaixaMap
    {
        public static MovimentacaoCaixaItem MapPagamento(System.Data.IDataReader reader)
        {
            // These three columns may be NULL in the row, so each is read as a nullable value, and
            // the description below depends on which of them are present.
            int? codigoPedido = reader["CodigoPedido"] == DBNull.Value ? null : (int?)Helper.ToInt32(reader["CodigoPedido"]);
            int? numero = reader["Numero"] == DBNull.Value ? null : (int?)Helper.ToInt32(reader["Numero"]);
            short? numeroMesa = reader["NumeroMesa"] == DBNull.Value ? null : (short?)Helper.ToInt16(reader["NumeroMesa"]);

            string descricao;
            // Numero selects the label only when both values exist; for example Numero 5 with
            // CodigoPedido 120 gives "Pedido nº 120 (Mesa/Comanda 5)", while Numero -1 gives
            // "Pedido nº 120 (Balcão)".
            if (numero.HasValue && codigoPedido.HasValue)
            {
                if (numero == -2)
                    descricao = "Pedido nº " + codigoPedido + " (Caixa)";
                else if (numero == -1)
                    descricao = "Pedido nº " + codigoPedido + " (Balcão)";
                else if (numero == 0)
                    descricao = "Pedido nº " + codigoPedido + " (Delivery)";
                else
                    descricao = "Pedido nº " + codigoPedido + " (Mesa/Comanda " + numero + ")";
            }
            else
            {
                // A null CodigoPedido always yields "Recebimento - Fiado", even if Numero is set;
                // with CodigoPedido 120 and a null Numero the text is "Pedido 120".
                descricao = (codigoPedido == null
                            ? "Recebimento - Fiado"
                            : "Pedido " + codigoPedido);
            }

            // Payments always count as money in: Entrada is read without a NULL check, Saida stays
            // null, and Tipo is an empty string. Observacao relies on DBNull.ToString giving an
            // empty string.
            return new MovimentacaoCaixaItem
            {
                DataHora = Helper.ToDateTime(reader["DataHora"]),
                Tipo = "",
                DataDeletePagamento = reader["DataDeletePagamento"] == DBNull.Value ? null : (DateTime?)Helper.ToDateTime(reader["DataDeletePagamento"]),
                DataDeletePedido = reader["DataDeletePedido"] == DBNull.Value ? null : (DateTime?)Helper.ToDateTime(reader["DataDeletePedido"]),
                Descricao = descricao,
                Entrada = Helper.ToDecimal(reader["Entrada"]),
                Saida = null,
                FormaPagamento = reader["FormaPagamento"].ToString(),
                CodigoPedido = codigoPedido,
                Numero = numero,
                NumeroMesa = numeroMesa,
                CodigoCaixaOperacao = null,
                CodigoFormaPagamento = Helper.ToInt32(reader["CodigoFormaPagamento"]),
                Observacao = reader["Observacao"].ToString(),
                FormaPagamentoComOperadora = reader["FormaPagamentoComOperadora"].ToString(),
            };
        }

        public static MovimentacaoCaixaItem MapOperacao(IDataReader reader)
        {
            // The payment-method text is read once and reused as FormaPagamentoComOperadora,
            // because operation rows have no separate column for it.
            var fpag = reader["FormaPagamento"].ToString();

            // Either Entrada or Saida may come back null. DBNull checks keep an absent value from
            // turning into zero.
            return new MovimentacaoCaixaItem
            {
                DataHora = Helper.ToDateTime(reader["DataHora"]),
                Tipo = reader["Tipo"].ToString(),
                DataDeletePagamento = null,
                DataDeletePedido = null,
                Descricao = reader["Descricao"].ToString(),
                Entrada = reader["Entrada"] == DBNull.Value ? null : (decimal?)Helper.ToDecimal(reader["Entrada"]),
                Saida = reader["Saida"] == DBNull.Value ? null : (decimal?)Helper.ToDecimal(reader["Saida"]),
                FormaPagamento = fpag,
                CodigoPedido = null,
                Numero = null,
                NumeroMesa = null,
                CodigoCaixaOperacao = Helper.ToInt32(reader["CodigoCaixaOperacao"]),
                CodigoFormaPagamento = Helper.ToInt32(reader["CodigoFormaPagamento"]),
                Observacao = reader["Observacao"] != DBNull.Value ? reader["Observacao"].ToString() : "",
                FormaPagamentoComOperadora = fpag,
            };
        }

        /// <summary>
        /// Reads one cash session row; DataFechamento, the balances and Observacao may be NULL.
        /// Login and Nome fall back to an empty string, whereas a NULL Observacao stays null.
        /// </summary>
        public static CaixaHistoricoItem MapHistorico(System.Data.IDataReader reader)
        {
            // StatusCaixa is not a column: a NULL DataFechamento means "Aberto", any date means
            // "Fechado".
            return new CaixaHistoricoItem
            {
                Codigo = Helper.ToInt32(reader["Codigo"]),
                CodigoUsuario = Helper.ToInt32(reader["CodigoUsuario"]),
                DataAbertura = Helper.ToDateTime(reader["DataAbertura"]),
                DataFechamento = reader["DataFechamento"] == DBNull.Value ? null : (DateTime?)Helper.ToDateTime(reader["DataFechamento"]),
                SaldoInicial = reader["SaldoInicial"] == DBNull.Value ? null : (decimal?)Helper.ToDecimal(reader["SaldoInicial"]),
                SaldoFinal = reader["SaldoFinal"] == DBNull.Value ? null : (decimal?)Helper.ToDecimal(reader["SaldoFinal"]),
                SaldoFinalInformado = reader["SaldoFinalInformado"] == DBNull.Value ? null : (decimal?)Helper.ToDecimal(reader["SaldoFinalInformado"]),
                Observacao = reader["Observacao"] != DBNull.Value ? reader["Observacao"].ToString() : null,
                Login = reader["Login"] != DBNull.Value ? reader["Login"].ToString() : "",
                Nome = reader["Nome"] != DBNull.Value ? reader["Nome"].ToString() : "",
                StatusCaixa = reader["DataFechamento"] == DBNull.Value ? "Aberto" : "Fechado",
                EntradaAcrescimo = Helper.ToDecimal(reader["EntradaAcrescimo"]),
                SaidaDespesa = Helper.ToDecimal(reader["SaidaDespesa"]),
                SaidaSangria = Helper.ToDecimal(reader["SaidaSangria"])
            };
        }
    }
}
