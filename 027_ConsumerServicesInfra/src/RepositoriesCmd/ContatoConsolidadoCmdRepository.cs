using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.Services.Clientes.Models;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class ContatoConsolidadoCmdRepository : CmdRepositoryModel, IContatoConsolidadoCmdRepository, IRepository
    {
        /// <summary>
        /// Appended to the origins list when the order summary flags a PDV order, before the list
        /// is translated.
        /// </summary>
        private const string OrigemPdv = "PDV";

        public ContatoConsolidadoCmdRepository(IDbConnection connection) : base(connection) { }

        public IEnumerable<ClienteUnificacaoModel> PesquisarUnificacao(string nivelConfianca)
        {
            var sqlCmd = ContatoConsolidadoQuery.CreateSelecaoUnificacao(nivelConfianca);
            return ExecutarSelectInterno(sqlCmd, ContatoConsolidadoMap.MapUnificacao);
        }

        public ClienteUnificacaoModel PesquisarPorCodigo(int codigo)
        {
            var sqlCmd = ContatoConsolidadoQuery.CreateSelecaoPorCodigo(codigo);
            // Returns null when no contact matches the code.
            return ExecutarSelectInterno(sqlCmd, ContatoConsolidadoMap.MapUnificacao).FirstOrDefault();
        }

        public IEnumerable<ClienteUnificacadoLogModel> PesquisarLog(PesquisaClienteUnificacadoLogParam param)
        {
            var sqlCmd = ContatoConsolidadoQuery.CreateSelecaoLog(param);
            return ExecutarSelectInterno(sqlCmd, ContatoConsolidadoMap.MapLog);
        }

        public IEnumerable<ClienteUnificacaoModel> PesquisarCandidatosUnificacao()
        {
            // The candidate list is materialized so the loop below can modify the same instances
            // it returns; with no candidates the four summary queries are skipped entirely.
            var candidatos = ExecutarSelectInterno(ContatoConsolidadoQuery.CreateSelecaoCandidatos(), MapCandidato).ToList();
            if (candidatos.Count == 0) return candidatos;

            // Each summary query takes no parameters and is matched to candidates only in memory;
            // ToDictionary throws ArgumentException if a query returns two rows with the same
            // CodigoContato.
            var resumosPedidos = ExecutarSelectInterno(ContatoConsolidadoQuery.CreateSelecaoResumoPedidos(), MapResumoPedidos)
                .ToDictionary(resumo => resumo.CodigoContato);
            var resumosCampanhas = ExecutarSelectInterno(ContatoConsolidadoQuery.CreateSelecaoResumoCampanhas(), MapResumoCampanhas)
                .ToDictionary(resumo => resumo.CodigoContato);
            var resumosIntegracoes = ExecutarSelectInterno(ContatoConsolidadoQuery.CreateSelecaoResumoIntegracoes(), MapResumoIntegracoes)
                .ToDictionary(resumo => resumo.CodigoContato);
            var enderecosPrincipais = ExecutarSelectInterno(ContatoConsolidadoQuery.CreateSelecaoEnderecoPrincipal(), MapEnderecoPrincipal)
                .ToDictionary(endereco => endereco.CodigoContato);

            foreach (var candidato in candidatos)
            {
                // A candidate whose CODIGO was DBNull keeps only what MapCandidato filled and gets
                // no summaries, not even the integration defaults below.
                if (!candidato.Codigo.HasValue) continue;

                var codigoContato = candidato.Codigo.Value;
                // resumoPedidos stays null when there is no entry, so the PDV flag below is read
                // only behind the temPedidos short-circuit.
                var temPedidos = resumosPedidos.TryGetValue(codigoContato, out var resumoPedidos);
                if (temPedidos)
                {
                    AplicarResumoPedidos(candidato, resumoPedidos);
                }

                AplicarResumoCampanhas(candidato, resumosCampanhas, codigoContato);
                AplicarEnderecoPrincipal(candidato, enderecosPrincipais, codigoContato);
                // Called for every candidate with a code, even without an integration row, so
                // PossuiIntegracao and Origens are always overwritten here.
                AplicarResumoIntegracoes(candidato, resumosIntegracoes, codigoContato, temPedidos && resumoPedidos.TemOrigemPdv);
            }

            return candidatos;
        }

        /// <summary>
        /// Order fields are left untouched when the contact has no order summary; PedidosEmAberto
        /// is derived, e.g. 2 open orders gives true, 0 gives false.
        /// </summary>
        private static void AplicarResumoPedidos(ClienteUnificacaoModel candidato, ResumoPedidos resumo)
        {
            candidato.TotalPedidos = resumo.TotalPedidos;
            candidato.QuantidadePedidosEmAberto = resumo.QuantidadePedidosEmAberto;
            candidato.PedidosEmAberto = resumo.QuantidadePedidosEmAberto > 0;
            candidato.DataUltimoPedido = resumo.DataUltimoPedido;
        }

        private static void AplicarResumoCampanhas(
            ClienteUnificacaoModel candidato,
            Dictionary<int, ResumoCampanhas> resumos,
            int codigoContato)
        {
            // Without a campaign row the cashback and loyalty balances keep whatever the model
            // held.
            if (!resumos.TryGetValue(codigoContato, out var resumo)) return;

            candidato.SaldoCashback = resumo.SaldoCashback;
            candidato.SaldoPontosFidelidade = resumo.SaldoPontosFidelidade;
        }

        private static void AplicarResumoIntegracoes(
            ClienteUnificacaoModel candidato,
            Dictionary<int, ResumoIntegracoes> resumos,
            int codigoContato,
            bool temOrigemPdv)
        {
            var temIntegracoes = resumos.TryGetValue(codigoContato, out var resumo);

            // With no integration row this yields false and origins built from the PDV flag alone.
            candidato.PossuiIntegracao = temIntegracoes && resumo.QuantidadeTotal > 0;
            candidato.Origens = MontarOrigens(temIntegracoes ? resumo.Origens : null, temOrigemPdv);
        }

        private static void AplicarEnderecoPrincipal(
            ClienteUnificacaoModel candidato,
            Dictionary<int, EnderecoPrincipal> enderecos,
            int codigoContato)
        {
            // Without a main-address row the address read with the candidate is kept as is.
            if (!enderecos.TryGetValue(codigoContato, out var endereco)) return;

            candidato.Logradouro = PreferirEndereco(endereco.Logradouro, candidato.Logradouro);
            candidato.Numero = PreferirEndereco(endereco.Numero, candidato.Numero);
            candidato.Bairro = PreferirEndereco(endereco.Bairro, candidato.Bairro);
            candidato.Complemento = PreferirEndereco(endereco.Complemento, candidato.Complemento);
            candidato.Referencia = PreferirEndereco(endereco.Referencia, candidato.Referencia);
            candidato.Cidade = PreferirEndereco(endereco.Cidade, candidato.Cidade);
            candidato.Uf = PreferirEndereco(endereco.Uf, candidato.Uf);
            candidato.Cep = PreferirEndereco(endereco.Cep, candidato.Cep);
        }

        /// <summary>
        /// Field by field, a non-null value from the main address wins; e.g. an address with Cidade
        /// set but Cep DBNull replaces the city and keeps the candidate's own CEP.
        /// </summary>
        private static string PreferirEndereco(string doEndereco, string doContato)
            => doEndereco ?? doContato;

        /// <summary>
        /// Builds a comma-joined list with the integration origins first and PDV last, e.g. "A,B"
        /// plus a PDV order gives "A,B,PDV"; with neither, an empty string is passed to
        /// TraduzirOrigens.
        /// </summary>
        private static string MontarOrigens(string origensIntegracao, bool temOrigemPdv)
        {
            var origens = new List<string>();

            if (!string.IsNullOrWhiteSpace(origensIntegracao))
            {
                origens.Add(origensIntegracao);
            }

            if (temOrigemPdv)
            {
                origens.Add(OrigemPdv);
            }

            return ContatoConsolidadoMap.TraduzirOrigens(string.Join(",", origens));
        }

        /// <summary>
        /// Columns that come back as DBNull leave the matching property at its default; NOMEGRUPO
        /// alone is passed through RemoverAcentos before being stored.
        /// </summary>
        private static ClienteUnificacaoModel MapCandidato(IDataReader reader)
        {
            var model = new ClienteUnificacaoModel();
            if (reader["CODIGO"] != System.DBNull.Value) model.Codigo = CALVONO.Common.Helper.ToInt32(reader["CODIGO"]);
            if (reader["NOME"] != System.DBNull.Value) model.Nome = reader["NOME"].ToString();
            if (reader["NOMEGRUPO"] != System.DBNull.Value) model.NomeGrupo = ContatoConsolidadoMap.RemoverAcentos(reader["NOMEGRUPO"].ToString());
            if (reader["CPFCNPJ"] != System.DBNull.Value) model.CpfCnpj = reader["CPFCNPJ"].ToString();
            if (reader["INFO"] != System.DBNull.Value) model.Info = reader["INFO"].ToString();
            if (reader["FONEPRINCIPAL"] != System.DBNull.Value) model.FonePrincipal = reader["FONEPRINCIPAL"].ToString();
            if (reader["FONECELULAR"] != System.DBNull.Value) model.FoneCelular = reader["FONECELULAR"].ToString();
            if (reader["EMAIL"] != System.DBNull.Value) model.Email = reader["EMAIL"].ToString();
            if (reader["DATANASCIMENTO"] != System.DBNull.Value) model.DataNascimento = CALVONO.Common.Helper.ToDateTime(reader["DATANASCIMENTO"]);
            if (reader["SALDOATUALCONTACORRENTE"] != System.DBNull.Value) model.SaldoAtualContaCorrente = CALVONO.Common.Helper.ToDecimal(reader["SALDOATUALCONTACORRENTE"]);
            if (reader["RGOUIE"] != System.DBNull.Value) model.RgOuIe = reader["RGOUIE"].ToString();
            if (reader["BLOQUEADOFIADO"] != System.DBNull.Value) model.BloqueadoFiado = CALVONO.Common.Helper.ToBoolean(reader["BLOQUEADOFIADO"]);
            if (reader["LOGRADOURO"] != System.DBNull.Value) model.Logradouro = reader["LOGRADOURO"].ToString();
            if (reader["NUMERO"] != System.DBNull.Value) model.Numero = reader["NUMERO"].ToString();
            if (reader["BAIRRO"] != System.DBNull.Value) model.Bairro = reader["BAIRRO"].ToString();
            if (reader["COMPLEMENTO"] != System.DBNull.Value) model.Complemento = reader["COMPLEMENTO"].ToString();
            if (reader["REFERENCIA"] != System.DBNull.Value) model.Referencia = reader["REFERENCIA"].ToString();
            if (reader["CIDADE"] != System.DBNull.Value) model.Cidade = reader["CIDADE"].ToString();
            if (reader["UF"] != System.DBNull.Value) model.Uf = reader["UF"].ToString();
            if (reader["CEP"] != System.DBNull.Value) model.Cep = reader["CEP"].ToString();
            return model;
        }

        /// <summary>
        /// Only DATAULTIMOPEDIDO is checked for DBNull, so DataUltimoPedido stays null for a
        /// contact whose date is missing, while the counts and the PDV flag are converted directly.
        /// </summary>
        private static ResumoPedidos MapResumoPedidos(IDataReader reader)
        {
            var resumo = new ResumoPedidos
            {
                CodigoContato = CALVONO.Common.Helper.ToInt32(reader["CODIGOCONTATO"]),
                TotalPedidos = CALVONO.Common.Helper.ToInt32(reader["TOTALPEDIDOS"]),
                QuantidadePedidosEmAberto = CALVONO.Common.Helper.ToInt32(reader["QUANTIDADEPEDIDOSABERTOS"]),
                TemOrigemPdv = CALVONO.Common.Helper.ToBoolean(reader["TEMORIGEMPDV"])
            };
            if (reader["DATAULTIMOPEDIDO"] != System.DBNull.Value) resumo.DataUltimoPedido = CALVONO.Common.Helper.ToDateTime(reader["DATAULTIMOPEDIDO"]);
            return resumo;
        }

        private static ResumoCampanhas MapResumoCampanhas(IDataReader reader) => new ResumoCampanhas
        {
            CodigoContato = CALVONO.Common.Helper.ToInt32(reader["CODIGOCONTATO"]),
            SaldoCashback = CALVONO.Common.Helper.ToDecimal(reader["SALDOCASHBACK"]),
            SaldoPontosFidelidade = CALVONO.Common.Helper.ToDecimal(reader["SALDOPONTOSFIDELIDADE"])
        };

        /// <summary>
        /// Origens stays null when the column is DBNull, which MontarOrigens treats the same as
        /// blank.
        /// </summary>
        private static ResumoIntegracoes MapResumoIntegracoes(IDataReader reader)
        {
            var resumo = new ResumoIntegracoes
            {
                CodigoContato = CALVONO.Common.Helper.ToInt32(reader["CODIGOCONTATO"]),
                QuantidadeTotal = CALVONO.Common.Helper.ToInt32(reader["QUANTIDADETOTAL"])
            };
            if (reader["ORIGENS"] != System.DBNull.Value) resumo.Origens = reader["ORIGENS"].ToString();
            return resumo;
        }

        /// <summary>
        /// Each address column is copied only when present, so null here means "fall back to the
        /// candidate's value" in PreferirEndereco.
        /// </summary>
        private static EnderecoPrincipal MapEnderecoPrincipal(IDataReader reader)
        {
            var endereco = new EnderecoPrincipal
            {
                CodigoContato = CALVONO.Common.Helper.ToInt32(reader["CODIGOCONTATO"])
            };
            if (reader["LOGRADOURO"] != System.DBNull.Value) endereco.Logradouro = reader["LOGRADOURO"].ToString();
            if (reader["NUMERO"] != System.DBNull.Value) endereco.Numero = reader["NUMERO"].ToString();
            if (reader["BAIRRO"] != System.DBNull.Value) endereco.Bairro = reader["BAIRRO"].ToString();
            if (reader["COMPLEMENTO"] != System.DBNull.Value) endereco.Complemento = reader["COMPLEMENTO"].ToString();
            if (reader["REFERENCIA"] != System.DBNull.Value) endereco.Referencia = reader["REFERENCIA"].ToString();
            if (reader["CIDADE"] != System.DBNull.Value) endereco.Cidade = reader["CIDADE"].ToString();
            if (reader["UF"] != System.DBNull.Value) endereco.Uf = reader["UF"].ToString();
            if (reader["CEP"] != System.DBNull.Value) endereco.Cep = reader["CEP"].ToString();
            return endereco;
        }

        /// <summary>
        /// One row of the order summary per contact, keyed by CodigoContato for the dictionary
        /// lookup.
        /// </summary>
        private sealed class ResumoPedidos
        {
            public int CodigoContato { get; set; }
            public int TotalPedidos { get; set; }
            public int QuantidadePedidosEmAberto { get; set; }
            public System.DateTime? DataUltimoPedido { get; set; }
            public bool TemOrigemPdv { get; set; }
        }

        private sealed class ResumoCampanhas
        {
            public int CodigoContato { get; set; }
            public decimal SaldoCashback { get; set; }
            public decimal SaldoPontosFidelidade { get; set; }
        }

        private sealed class ResumoIntegracoes
        {
            public int CodigoContato { get; set; }
            public int QuantidadeTotal { get; set; }
            public string Origens { get; set; }
        }

        private sealed class EnderecoPrincipal
        {
            public int CodigoContato { get; set; }
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Bairro { get; set; }
            public string Complemento { get; set; }
            public string Referencia { get; set; }
            public string Cidade { get; set; }
            public string Uf { get; set; }
            public string Cep { get; set; }
        }
    }
}
