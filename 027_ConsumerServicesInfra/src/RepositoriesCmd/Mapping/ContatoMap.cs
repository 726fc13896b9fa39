/*
 * Maps contact and client rows from an IDataReader into listing, merge and merge-log models.
 * ContatoMap covers single codes and the client listing, and tolerates a result set that lacks the
 * Tags column. ContatoConsolidadoMap fills the merge model column by column, skipping NULLs. Along
 * the way it strips accents from the group name and turns the comma-separated origin codes into
 * readable names through TraduzirOrigens. MapLog reads the record of a past merge in the same
 * NULL-skipping way.
 */
using CALVONO.Common;
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using Consumer.ServiceAbstractions.Services.Clientes.Models;
using Consumer.CommonObjects;
using CALVONO.Common.Extensions;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class ContatoMap
    {
        /// <summary>
        /// Reads the Codigo column of the current row with no NULL check.
        /// </summary>
        public static int MapCodigo(IDataReader reader) 
            => Helper.ToInt32(reader["Codigo"]);

        /// <summary>
        /// Returns null instead of a number when the CODIGO column holds NULL, so the caller can
        /// tell that no value came back.
        /// </summary>
        public static int? MapProximoCodigo(IDataReader reader)
        {
            int? codigo = null;

            if (reader["CODIGO"] != DBNull.Value)
            {
                codigo = Helper.ToInt32(reader["CODIGO"]);
            }

            return codigo;
        }

        /// <summary>
        /// Builds a listing item, using the DataReaderExtensions helpers to read each column by
        /// name into a nullable or default-valued property.
        /// </summary>
        public static ClienteListagemItem MapClienteListagem(IDataReader reader)
        {
            // Tags is an optional column; -1 marks it as absent.
            var colunaTags = -1;
            // GetOrdinal throws when the name is not in the result set; any exception is swallowed
            // here and leaves colunaTags at -1, so Tags ends up null.
            try
            {
                colunaTags = reader.GetOrdinal("Tags");
            }
            catch { }

            // Every column except Tags is read by name, so the query must return all of them.
            var retorno = new ClienteListagemItem()
            {
                Codigo = DataReaderExtensions.GetInt32OrDefault(reader, "Codigo"),
                Nome = DataReaderExtensions.GetStringOrNull(reader, "Nome"),
                FonePrincipal = DataReaderExtensions.GetStringOrNull(reader, "FonePrincipal"),
                FoneCelular = DataReaderExtensions.GetStringOrNull(reader, "FoneCelular"),
                FoneRecados = DataReaderExtensions.GetStringOrNull(reader, "FoneRecados"),
                Email = DataReaderExtensions.GetStringOrNull(reader, "Email"),
                Endereco = DataReaderExtensions.GetStringOrNull(reader, "Endereco"),
                Numero = DataReaderExtensions.GetStringOrNull(reader, "Numero"),
                Bairro = DataReaderExtensions.GetStringOrNull(reader, "Bairro"),
                Cidade = DataReaderExtensions.GetStringOrNull(reader, "Cidade"),
                Uf = DataReaderExtensions.GetStringOrNull(reader, "Uf"),
                Cep = DataReaderExtensions.GetStringOrNull(reader, "Cep"),
                Complemento = DataReaderExtensions.GetStringOrNull(reader, "Complemento"),
                Referencia = DataReaderExtensions.GetStringOrNull(reader, "Referencia"),
                CodigoMunicipio = DataReaderExtensions.GetStringOrNull(reader, "CodigoMunicipio"),
                CodigoPais = DataReaderExtensions.GetInt32OrNull(reader, "CodigoPais"),
                CnpjOuCpf = DataReaderExtensions.GetStringOrNull(reader, "CnpjOuCpf"),
                RgOuIe = DataReaderExtensions.GetStringOrNull(reader, "RgOuIe"),
                CodigoTaxaEntrega = DataReaderExtensions.GetInt32OrNull(reader, "CodigoTaxaEntrega"),
                DataNascimento = DataReaderExtensions.GetDateTimeOrNull(reader, "DataNascimento"),
                AniversarioMes = DataReaderExtensions.GetInt32OrNull(reader, "AniversarioMes"),
                AniversarioDia = DataReaderExtensions.GetInt32OrNull(reader, "AniversarioDia"),
                LimiteCreditoContaCorrente = DataReaderExtensions.GetDecimalOrNull(reader, "LimiteCreditoContaCorrente"),
                BloquearVendaAposLimite = DataReaderExtensions.GetBooleanOrNull( reader, "BloquearVendaAposLimite", OpcoesSN.Sim, OpcoesSN.Nao),
                SaldoAtualContaCorrente = DataReaderExtensions.GetDecimalOrNull(reader, "SaldoAtualContaCorrente"),
                ComissaoColaborador = DataReaderExtensions.GetDecimalOrNull(reader, "ComissaoColaborador"),
                CodigoClienteOrigem = DataReaderExtensions.GetInt32OrNull(reader, "CodigoClienteOrigem"),
                Sexo = DataReaderExtensions.GetStringOrNull(reader, "Sexo"),
                DataInsert = DataReaderExtensions.GetDateTimeOrNull(reader, "DataInsert"),
                Lat = DataReaderExtensions.GetDecimalOrNull(reader, "Lat"),
                Lon = DataReaderExtensions.GetDecimalOrNull(reader, "Lon"),
                DataDelete = DataReaderExtensions.GetDateTimeOrNull(reader, "DataDelete"),
                CodigoTipoDocumentoDestinatario = DataReaderExtensions.GetInt32OrNull(reader, "CodigoTipoDocumentoDestinatario"),
                IcmsDesonDiminuiValorNF = DataReaderExtensions.GetBooleanOrNull(reader, "IcmsDesonDiminuiValorNF"),
                DescricaoClienteOrigem = DataReaderExtensions.GetStringOrNull(reader, "DescricaoClienteOrigem"),
                QtdPedidos = DataReaderExtensions.GetInt32OrDefault(reader, "QtdPedidos"),
                DataUltimoPedido = DataReaderExtensions.GetDateTimeOrNull(reader, "DataUltimoPedido"),
                Tags = colunaTags >= 0 ? DataReaderExtensions.GetStringOrNull(reader, colunaTags) : null,
            };

            return retorno;
        }
    }

    /// <summary>
    /// Maps merge-candidate and merge-log rows. Every column is assigned only when it is not NULL,
    /// so a NULL leaves the model property at its initial value.
    /// </summary>
    public static class ContatoConsolidadoMap
    {
        /// <summary>
        /// Mapa de códigos numéricos de origem de pedido (valores persistidos em campos inteiros)
        /// para os nomes tipográficos em maiúsculas usados na listagem.
        /// </summary>
        private static readonly Dictionary<int, string> MapaOrigensNumericas = new Dictionary<int, string>
        {
            { 0, "PDV" },
            { 4, "IFOOD" },
            { 6, "MELDANIA" },
            { 7, "UBEREATS" },
            { 8, "RAPPI" },
        };

        /// <summary>
        /// Traduz a string de origens vinda do SQL (ex.: "0,4") em nomes tipográficos (ex.: "PDV, IFOOD").
        /// Itens duplicados são eliminados; itens desconhecidos são mantidos em maiúsculas.
        /// </summary>
        internal static string TraduzirOrigens(string origensBrutas)
        {
            // Null, empty or whitespace-only input is returned unchanged rather than as an empty
            // list.
            if (string.IsNullOrWhiteSpace(origensBrutas)) return origensBrutas;

            // Each piece is trimmed, and empty pieces are dropped. Pieces that parse to a mapped
            // code are replaced by the name, and all others are uppercased. For example "0, abc
            // ,0,9" gives PDV, ABC, PDV, 9, and Distinct then keeps one PDV.
            var itens = origensBrutas.Split(',')
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .Select(p => int.TryParse(p, out var n) && MapaOrigensNumericas.TryGetValue(n, out var nome) ? nome : p.ToUpperInvariant())
                .Distinct(StringComparer.OrdinalIgnoreCase);

            // Joined with a comma and a space, so the example above becomes "PDV, ABC, 9".
            return string.Join(", ", itens);
        }

        /// <summary>
        /// Remove acentos de um texto usando decomposição Unicode canônica (NFD)
        /// e descarta todos os caracteres de marca de combinação (combining marks), como acento agudo, til, cedilha, etc.
        /// </summary>
        internal static string RemoverAcentos(string texto)
        {
            // Null or empty text is returned as is, which also keeps Normalize from being called
            // on null.
            if (string.IsNullOrEmpty(texto)) return texto;
            // FormD splits an accented letter into its base letter followed by a combining mark,
            // so "ç" becomes "c" plus a cedilla mark.
            var normalizado = texto.Normalize(System.Text.NormalizationForm.FormD);
            var sb = new System.Text.StringBuilder();
            foreach (var c in normalizado)
            {
                // Only NonSpacingMark characters are dropped; "São José" therefore comes out as
                // "Sao Jose".
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) 
                    != System.Globalization.UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads one merge-candidate row; each named column must exist in the result set, because
        /// the indexer throws on an unknown name.
        /// </summary>
        public static ClienteUnificacaoModel MapUnificacao(IDataReader reader)
        {
            var model = new ClienteUnificacaoModel();

            if (reader["CODIGO"] != DBNull.Value)
                model.Codigo = Helper.ToInt32(reader["CODIGO"]);

            if (reader["NIVELCONFIANCA"] != DBNull.Value)
                model.NivelConfianca = reader["NIVELCONFIANCA"].ToString();

            if (reader["NOME"] != DBNull.Value)
                model.Nome = reader["NOME"].ToString();

            // The group name is stored without accents, so names differing only in accents produce
            // the same NomeGrupo.
            if (reader["NOMEGRUPO"] != DBNull.Value)
                model.NomeGrupo = RemoverAcentos(reader["NOMEGRUPO"].ToString());

            if (reader["CPFCNPJ"] != DBNull.Value)
                model.CpfCnpj = reader["CPFCNPJ"].ToString();

            if (reader["INFO"] != DBNull.Value)
                model.Info = reader["INFO"].ToString();

            if (reader["FONEPRINCIPAL"] != DBNull.Value)
                model.FonePrincipal = reader["FONEPRINCIPAL"].ToString();

            if (reader["FONECELULAR"] != DBNull.Value)
                model.FoneCelular = reader["FONECELULAR"].ToString();

            if (reader["EMAIL"] != DBNull.Value)
                model.Email = reader["EMAIL"].ToString();

            if (reader["DATANASCIMENTO"] != DBNull.Value)
                model.DataNascimento = Helper.ToDateTime(reader["DATANASCIMENTO"]);

            if (reader["SALDOATUALCONTACORRENTE"] != DBNull.Value)
                model.SaldoAtualContaCorrente = Helper.ToDecimal(reader["SALDOATUALCONTACORRENTE"]);

            if (reader["RGOUIE"] != DBNull.Value)
                model.RgOuIe = reader["RGOUIE"].ToString();

            if (reader["LOGRADOURO"] != DBNull.Value)
                model.Logradouro = reader["LOGRADOURO"].ToString();

            if (reader["NUMERO"] != DBNull.Value)
                model.Numero = reader["NUMERO"].ToString();

            if (reader["BAIRRO"] != DBNull.Value)
                model.Bairro = reader["BAIRRO"].ToString();

            if (reader["COMPLEMENTO"] != DBNull.Value)
                model.Complemento = reader["COMPLEMENTO"].ToString();

            if (reader["REFERENCIA"] != DBNull.Value)
                model.Referencia = reader["REFERENCIA"].ToString();

            if (reader["CIDADE"] != DBNull.Value)
                model.Cidade = reader["CIDADE"].ToString();

            if (reader["UF"] != DBNull.Value)
                model.Uf = reader["UF"].ToString();

            if (reader["CEP"] != DBNull.Value)
                model.Cep = reader["CEP"].ToString();

            if (reader["BLOQUEADOFIDELIDADE"] != DBNull.Value)
                model.BloqueadoFidelidade = Helper.ToBoolean(reader["BLOQUEADOFIDELIDADE"]);

            if (reader["BLOQUEADOFIADO"] != DBNull.Value)
                model.BloqueadoFiado = Helper.ToBoolean(reader["BLOQUEADOFIADO"]);

            if (reader["PEDIDOSEMABERTO"] != DBNull.Value)
                model.PedidosEmAberto = Helper.ToBoolean(reader["PEDIDOSEMABERTO"]);

            if (reader["POSSUIINTEGRACAO"] != DBNull.Value)
                model.PossuiIntegracao = Helper.ToBoolean(reader["POSSUIINTEGRACAO"]);

            if (reader["QUANTIDADEPEDIDOSABERTOS"] != DBNull.Value)
                model.QuantidadePedidosEmAberto = Helper.ToInt32(reader["QUANTIDADEPEDIDOSABERTOS"]);

            if (reader["SALDOCASHBACK"] != DBNull.Value)
                model.SaldoCashback = Helper.ToDecimal(reader["SALDOCASHBACK"]);

            if (reader["SALDOPONTOSFIDELIDADE"] != DBNull.Value)
                model.SaldoPontosFidelidade = Helper.ToDecimal(reader["SALDOPONTOSFIDELIDADE"]);

            if (reader["TOTALPEDIDOS"] != DBNull.Value)
                model.TotalPedidos = Helper.ToInt32(reader["TOTALPEDIDOS"]);

            // DataUltimoPedido is filled from the DATAFORMATO column.
            if (reader["DATAFORMATO"] != DBNull.Value)
                model.DataUltimoPedido = Helper.ToDateTime(reader["DATAFORMATO"]);

            // ORIGENS arrives as comma-separated codes and is stored as translated names.
            if (reader["ORIGENS"] != DBNull.Value)
                model.Origens = TraduzirOrigens(reader["ORIGENS"].ToString());

            return model;
        }

        /// <summary>
        /// Reads one merge-log row: when it was created, the main and secondary contact codes, and
        /// the users involved. NULL columns are skipped.
        /// </summary>
        public static ClienteUnificacadoLogModel MapLog(IDataReader reader)
        {
            var model = new ClienteUnificacadoLogModel();

            if (reader["CRIADOEM"] != DBNull.Value)
                model.CriadoEm = Helper.ToDateTime(reader["CRIADOEM"]);

            if (reader["CODIGOCONTATOPRINCIPAL"] != DBNull.Value)
                model.CodigoContatoPrincipal = Helper.ToInt32(reader["CODIGOCONTATOPRINCIPAL"]);

            if (reader["CODIGOCONTATOSECUNDARIO"] != DBNull.Value)
                model.CodigoContatoSecundario = Helper.ToInt32(reader["CODIGOCONTATOSECUNDARIO"]);

            if (reader["NOME"] != DBNull.Value)
                model.Nome = reader["NOME"].ToString();

            if (reader["OBSERVACAO"] != DBNull.Value)
                model.Observacao = reader["OBSERVACAO"].ToString();

            if (reader["USUARIOLOGADO"] != DBNull.Value)
                model.UsuarioLogado = reader["USUARIOLOGADO"].ToString();

            if (reader["USUARIOAUTORIZOU"] != DBNull.Value)
                model.UsuarioAutorizou = reader["USUARIOAUTORIZOU"].ToString();

            return model;
        }
    }
}
