/*
 * Converts order query rows into PedidoInfo, PedidoDeliveryInfo and smaller order records, and
 * builds the payment text shown on delivery orders. The two main mappers fill properties straight
 * from columns inside an object initializer and then derive TipoEnum and Aberto through
 * PedidoFuncoes from values already set. CombinarFormasPagamento splits the raw payment lists and
 * hands them to FormatarFormasPagamento, which cleans, dedupes and sorts them. The remaining
 * methods each read one or two columns of a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using System.Data;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class PedidoMap
    {
        public static int MapToPedidoCodigo(IDataReader reader)
        {
            return Helper.ToInt32(reader["CODIGO"]);
        }

        public static PedidoInfo MapToPedidoInfo(IDataReader reader)
        {
            var retorno = new PedidoInfo()
            {
                Codigo = Helper.ToInt32(reader["CODIGO"]),
                Numero = Helper.ToInt32(reader["NUMERO"]),
                DataAbertura = Helper.ToDateTime(reader["DATAABERTURA"]),
                DataFechamento = Helper.ToDateTimeOrNull(reader["DATAFECHAMENTO"]),
                DataExclusao = Helper.ToDateTimeOrNull(reader["DATADELETE"]),
                Senha = Helper.ToInt32OrNull(reader["SENHA"]),
                ContaSolicitada = Helper.ToBooleanSN(reader["CONTASOLICITADA"]),
                Observacao = reader["OBSERVACAOPEDIDO"].ToString(),
            };

            // TipoEnum depends on Numero, and Aberto depends on the closing and delete dates. They
            // cannot be set inside the initializer, because retorno is only assigned once the
            // initializer has finished.
            retorno.TipoEnum = CALVONO.Consumer.Data.Business.PedidoFuncoes.RetornarTipo(retorno.Numero);
            retorno.Aberto = CALVONO.Consumer.Data.Business.PedidoFuncoes.VerificarAbertura(retorno.DataFechamento, retorno.DataExclusao);

            return retorno;
        }

        /// <summary>
        /// This sets the same base fields as MapToPedidoInfo, but the note comes from
        /// OBSERVACAODELIVERY instead of OBSERVACAOPEDIDO. The query must also supply every
        /// customer, address, courier, payment and timeline column named below, or the reader's
        /// lookup by name fails.
        /// </summary>
        public static PedidoDeliveryInfo MapToPedidoDeliveryInfo(IDataReader reader)
        {
            var retorno = new PedidoDeliveryInfo()
            {
                Codigo = Helper.ToInt32(reader["CODIGO"]),
                Numero = Helper.ToInt32(reader["NUMERO"]),
                DataAbertura = Helper.ToDateTime(reader["DATAABERTURA"]),
                DataFechamento = Helper.ToDateTimeOrNull(reader["DATAFECHAMENTO"]),
                DataExclusao = Helper.ToDateTimeOrNull(reader["DATADELETE"]),
                Senha = Helper.ToInt32OrNull(reader["SENHA"]),
                ContaSolicitada = Helper.ToBooleanSN(reader["CONTASOLICITADA"]),
                Observacao = reader["OBSERVACAODELIVERY"].ToString(),
                TaxaEntrega = Helper.ToDecimal(reader["VALORENTREGA"]),
                TotalItens = Helper.ToDecimalOrNull(reader["VALORTOTALITENS"]),
                TotalPedido = Helper.ToDecimalOrNull(reader["VALORTOTAL"]),
                TotalDesconto = Helper.ToDecimalOrNull(reader["TOTALDESCONTO"]),
                Origem = reader["DESCRICAOORIGEM"].ToString(),
                ProviderName = reader["PROVIDERNAME"].ToString(),
                CodigoGrupoEntrega = Helper.ToInt32OrNull(reader["CODIGOGRUPOENTREGA"]),
                ClienteCodigo = Helper.ToInt32OrNull(reader["CODIGOCONTATOCLIENTE"]),
                ClienteNome = reader["NOME"].ToString(),
                ClienteTelefone = reader["FONEPRINCIPAL"].ToString(),
                EndEndereco = reader["ENDERECO"].ToString(),
                EndBairro = reader["BAIRRO"].ToString(),
                EndCidade = reader["CIDADE"].ToString(),
                EndCep = reader["CEP"].ToString(),
                EndUf = reader["UF"].ToString(),
                EndComplemento = reader["COMPLEMENTO"].ToString(),
                EndReferencia = reader["REFERENCIA"].ToString(),
                EndNumero = reader["ENDNUMERO"].ToString(),
                EndLat = Helper.ToDoubleOrNull(reader["LAT"]),
                EndLon = Helper.ToDoubleOrNull(reader["LON"]),
                Status = reader["STATUS"].ToString(),
                Agendado = Helper.ToBoolean(reader["AGENDADO"]),
                DisplayId = reader["DISPLAYID"].ToString(),
                EntregadorCodigo = Helper.ToInt32OrNull(reader["CODIGOENTREGADOR"]),
                EntregadorNome = reader["NOMEENTREGADOR"].ToString(),
                FormasPagamento = CombinarFormasPagamento(reader["DESCRICOESPAGAMENTOS"].ToString(), reader["DESCRICOESPAGAMENTOSPREVISTOS"].ToString()),
                PreparoPrevistoEm = Helper.ToDateTimeOrNull(reader["PREPAROPREVISTOEM"]),
                PreparoIniciadoEm = Helper.ToDateTimeOrNull(reader["PREPAROINICIADOEM"]),
                SaiuEntregaEm = Helper.ToDateTimeOrNull(reader["SAIUENTREGAEM"]),
                ProntoParaRetiradaEm = Helper.ToDateTimeOrNull(reader["PRONTOPARARETIRADAEM"]),
                EntregaPrevistaEm = Helper.ToDateTimeOrNull(reader["ENTREGAPREVISTAEM"]),
                EntregueEm = Helper.ToDateTimeOrNull(reader["ENTREGUEEM"]),
                RetiradaPrevistaEm = Helper.ToDateTimeOrNull(reader["RETIRADAPREVISTAEM"]),
                RetiradoEm = Helper.ToDateTimeOrNull(reader["RETIRADOEM"]),
                TipoEntrega = reader["DESCRICAOTIPOENTREGA"].ToString()
            };

            // The column is first tested through ToInt32OrNull, and a NULL CODIGOTIPOENTREGA falls
            // back to EntregaTipos.Entrega. A C# enum cast accepts any integer, so a code with no
            // named member still maps, for example 9 becomes (EntregaTipos)9.
            if (Helper.ToInt32OrNull(reader["CODIGOTIPOENTREGA"]).HasValue)
            {
                retorno.TipoEntregaEnum = (EntregaTipos)Helper.ToInt32(reader["CODIGOTIPOENTREGA"]);
            }
            else
            {
                retorno.TipoEntregaEnum = EntregaTipos.Entrega;
            }

            retorno.TipoEnum = CALVONO.Consumer.Data.Business.PedidoFuncoes.RetornarTipo(retorno.Numero);
            // OrigemEnum gets no NULL fallback, unlike TipoEntregaEnum: CODIGOPEDIDOORIGEM goes
            // straight through Helper.ToInt32 and the cast.
            retorno.OrigemEnum = (PedidoOrigens)Helper.ToInt32(reader["CODIGOPEDIDOORIGEM"]);
            retorno.Aberto = CALVONO.Consumer.Data.Business.PedidoFuncoes.VerificarAbertura(retorno.DataFechamento, retorno.DataExclusao);

            return retorno;
        }

        /// <summary>
        /// Merges the recorded and the expected payment lists, each a "|"-separated string. Null or
        /// empty lists are skipped, and RemoveEmptyEntries drops the blanks that doubled separators
        /// leave. Example: "Pix|Dinheiro" and "Pix||Cartão" split into Pix, Dinheiro, Pix and
        /// Cartão before formatting.
        /// </summary>
        public static string CombinarFormasPagamento(string descricoesPagamentos, string descricoesPagamentosPrevistos)
        {
            var separador = new[] { "|" };
            var descricoes = new[] { descricoesPagamentos, descricoesPagamentosPrevistos }
                .Where(lista => !String.IsNullOrEmpty(lista))
                .SelectMany(lista => lista.Split(separador, StringSplitOptions.RemoveEmptyEntries));

            return FormatarFormasPagamento(descricoes);
        }

        /// <summary>
        /// Drops blank entries, trims the rest, then removes duplicates by ordinal comparison, so "
        /// Pix" and "Pix" merge after trimming but "pix" and "Pix" stay separate. Sorting uses the
        /// current culture, so the order follows the culture of the calling thread. Continuing the
        /// example, Pix, Dinheiro, Pix and Cartão become "Cartão, Dinheiro, Pix", and an empty
        /// input gives an empty string.
        /// </summary>
        public static string FormatarFormasPagamento(IEnumerable<string> descricoes)
        {
            var descricoesOrdenadas = descricoes
                .Where(descricao => !String.IsNullOrWhiteSpace(descricao))
                .Select(descricao => descricao.Trim())
                .Distinct(StringComparer.Ordinal)
                .OrderBy(descricao => descricao, StringComparer.CurrentCulture);

            return String.Join(", ", descricoesOrdenadas);
        }

        public static PedidoIntegracaoJsonInfo MapToPedidoIntegracaoJsonInfo(IDataReader reader)
        {
            var retorno = new PedidoIntegracaoJsonInfo()
            {
                CodigoPedido = Helper.ToInt32(reader["CODIGOPEDIDO"]),
                Json = reader["JSON"].ToString()
            }; ;

            return retorno;
        }

        public static KeyValuePair<int, String> MapToDescricaoFormaPagamento(IDataReader reader)
        {
            return new KeyValuePair<int, string>(Helper.ToInt32(reader["CODIGO"]), reader["DESCRICAO"].ToString());
        }

        /// <summary>
        /// PedidoJsonInfo carries only the order code and the origin, which is cast from
        /// CODIGOPEDIDOORIGEM in the same way as in the delivery mapper.
        /// </summary>
        public static PedidoJsonInfo MapToPedidoJsonInfo(IDataReader reader)
        {
            var retorno = new PedidoJsonInfo()
            {
                Codigo = Helper.ToInt32(reader["CODIGO"]),
                OrigemEnum = (PedidoOrigens)Helper.ToInt32(reader["CODIGOPEDIDOORIGEM"])
            };

            return retorno;
        }

        /// <summary>
        /// NotaEmitida is true only when NOTAEMITIDA holds 1. A NULL gives a null int? whose
        /// comparison with 1 is false, and any other number, such as 0 or 2, also gives false.
        /// </summary>
        public static PedidoFechamentoInfo MapToPedidoFechamentoInfo(IDataReader reader)
        {
            var retorno = new PedidoFechamentoInfo()
            {
                Codigo = Helper.ToInt32(reader["CODIGO"]),
                DataFechamento = Helper.ToDateTimeOrNull(reader["DATAFECHAMENTO"]),
                NotaEmitida = Helper.ToInt32OrNull(reader["NOTAEMITIDA"]) == 1
            };

            return retorno;
        }

        public static string MapToPedidoTag(IDataReader reader)
        {
            return reader["TAG"].ToString();
        }

        /// <summary>
        /// This returns CONTASOLICITADA as raw text, while MapToPedidoInfo reads the same column
        /// through Helper.ToBooleanSN.
        /// </summary>
        public static string MapToPedidoContaSolicitada(IDataReader reader)
        {
            return reader["CONTASOLICITADA"].ToString();
        }

        public static Int32 MapToSenhaUnica(IDataReader reader)
        {
            return Helper.ToInt32(reader["NOVASENHA"]);
        }

        public static Int32? MapToCodigoProdutoDetalhe(IDataReader reader)
        {
            return Helper.ToInt32(reader["CODIGOPRODUTODETALHE"]);
        }
    }

}
