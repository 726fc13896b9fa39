/*
 * Covers three services from the fixture's factory. The system parameter service creates, saves
 * and reads CONFIGURACAO rows through ParametrosEnum entries. The station parameter service keeps
 * values per station, group and parameter name. The change service turns a synchronisation message
 * about a size into catalogue fields. Gravar and TipoDeTamanho write rows straight into the tables
 * beforehand, and MudancaDeTamanho builds the message the change service reads.
 */
using System;
using System.Linq;
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>System parameters (CONFIGURACAO), station parameters (CONFIGESTACAO) and the online catalogue.</summary>
    [Collection(ServicosCollection.Name)]
    public class ConfiguracaoTests
    {
        private readonly ServicosFixture _db;
        public ConfiguracaoTests(ServicosFixture db) { _db = db; }

        /// <summary>Writes a parameter row as the configuration screen keeps it.</summary>
        private void Gravar(ParametrosEnum p, string valor) =>
            _db.Sql("UPDATE OR INSERT INTO CONFIGURACAO (PARAMETRO, VALOR, TIPO, GRUPO, DESCRICAO, DATAINSERT) VALUES (@p0, @p1, @p2, @p3, @p4, CURRENT_TIMESTAMP) MATCHING (PARAMETRO)",
                p.Parametro, valor, p.Tipo.Name.ToLower(), p.Grupo, p.Descricao);

        /// <summary>
        /// Inserts a size type under the given GUID and returns its code. publicado sets
        /// ULTIMOENVIOEM to now, otherwise null, and the last test relies on the null to have the
        /// size change held back.
        /// </summary>
        private int TipoDeTamanho(string descricao, Guid guid, bool publicado) =>
            _db.Inserir("INSERT INTO PRODUTOPERSONALIZADO (DESCRICAO, DATAINSERT, CODIGOGUID, ULTIMOENVIOEM) VALUES (@p0, CURRENT_TIMESTAMP, @p1, @p2)",
                descricao, guid.ToString(), publicado ? DateTime.Now : (DateTime?)null);

        /// <summary>
        /// Builds an Update message with a new GUID on each call; DadosAlteracao carries the JSON
        /// of the changed size that CreateSizeChange parses.
        /// </summary>
        private static MensagemInfo MudancaDeTamanho(string dados) => new MensagemInfo
            { CodigoOrigem = 601, Guid = Guid.NewGuid().ToString(), Operacao = OperacoesSincronizacao.Update, DadosAlteracao = dados };

        [Fact]
        public void Cria_os_parametros_e_grava_e_le_valores_pelo_tipo()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarConfiguracaoService();
                _db.Ok(servico.CriarParametros());
                // CriarParametros writes one row per distinct parameter name in ParametrosEnum, so
                // the table count equals the Distinct count of names.
                Assert.Equal(Enumeration.GetAll<ParametrosEnum>().Select(p => p.Parametro).Distinct().Count(), Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CONFIGURACAO")));
                Assert.Equal(90, _db.Ok(servico.Selecionar<int>(ParametrosEnum.CrmDiasCalculo)).Model); // the default

                _db.Ok(servico.Salvar(ParametrosEnum.CrmDiasCalculo, 45));
                _db.Ok(servico.Salvar(ParametrosEnum.HabilitarPedidos, false));
                // Values are kept as text: 45 is stored as "45", and Selecionar<int> and
                // Selecionar<bool> convert the text on the way out.
                Assert.Equal("45", _db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = 'CrmDiasCalculo'"));
                Assert.False(_db.Ok(servico.Selecionar<bool>(ParametrosEnum.HabilitarPedidos)).Model);

                _db.Ok(servico.CriarParametros()); // a second run keeps what was saved
                Assert.Equal(45, _db.Ok(servico.Selecionar<int>(ParametrosEnum.CrmDiasCalculo)).Model);
            }
        }

        [Fact]
        public void Grava_le_e_exclui_parametro_da_estacao()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarConfigEstacaoService();
                _db.Ok(servico.Salvar(7, "PDV", "Impressora", "Cozinha"));
                _db.Ok(servico.Salvar(7, "PDV", "Impressora", "Balcão")); // same key: updated
                Assert.Equal("Balcão", _db.Ok(servico.Selecionar(7, "PDV", "Impressora")).Model);
                // A single CONFIGESTACAO row for station 7 after two saves shows that the second
                // save overwrote the first rather than adding a row.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CONFIGESTACAO WHERE CODIGOESTACAO = 7")));
                Assert.Null(_db.Ok(servico.Selecionar(8, "PDV", "Impressora")).Model); // another station

                // Excluir and this Selecionar overload take the same station, group and parameter
                // key, passed as one ParametroEstacao object.
                var parametro = new ParametroEstacao { CodigoEstacao = 7, Grupo = "PDV", Parametro = "Impressora" };
                _db.Ok(servico.Excluir(parametro));
                Assert.Null(_db.Ok(servico.Selecionar(parametro)).Model);
            }
        }

        [Fact]
        public void Le_a_configuracao_do_catalogo_online_e_monta_a_mudanca_de_um_tamanho()
        {
            // The catalogue settings are plain text rows: "2" is read back as the int 2, and the
            // timestamp text as a DateTime.
            Gravar(ParametrosEnum.MdVersaoPublicacao, "2");
            Gravar(ParametrosEnum.MdInicioPublicacaoIncrementalEm, "2031-02-03 04:05:06");
            var guid = Guid.NewGuid();
            var codTipo = TipoDeTamanho("Pizza 601", guid, true);
            using (var fabrica = _db.Fabrica())
            {
                var config = _db.Ok(fabrica.CriarConfiguracaoService().RetornarConfigCatalogoOnline()).Model;
                Assert.Equal(2, config.VersaoPublicacao);
                Assert.Equal(new DateTime(2031, 2, 3, 4, 5, 6), config.InicioPublicacaoIncrementalEm);

                // The doubled braces of the interpolated string yield
                // {"DESCRICAO":"Grande","CODIGOPRODUTOPERSONALIZADO":<code>}. The change maps
                // DESCRICAO to Name and resolves the size type code to the GUID stored with it,
                // giving SizeTypeId.
                var mudanca = _db.Ok(fabrica.CriarChangeService(null).CreateSizeChange(MudancaDeTamanho($"{{\"DESCRICAO\":\"Grande\",\"CODIGOPRODUTOPERSONALIZADO\":{codTipo}}}"))).Model;
                Assert.Equal("Grande", mudanca.Fields["Name"]);
                Assert.Equal(guid, mudanca.Fields["SizeTypeId"]);
            }
        }

        [Fact]
        public void Recusa_parametro_inexistente_valor_longo_na_estacao_e_tamanho_de_tipo_nao_publicado()
        {
            var codTipo = TipoDeTamanho("Pizza 602", Guid.NewGuid(), false);
            using (var fabrica = _db.Fabrica())
            {
                // Only parameters that exist are saved; none is created on the way.
                var inexistente = new ParametrosEnum("ParametroDeTeste", "Não criado", "1", typeof(int), "Teste");
                // The ad hoc enum entry names a parameter with no CONFIGURACAO row, so Salvar
                // fails, and the SELECT finds nothing and returns null.
                Assert.False(fabrica.CriarConfiguracaoService().Salvar(inexistente, 7).Success);
                Assert.Null(_db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = 'ParametroDeTeste'"));

                // A 401-character value is refused, and no row is written for station 9.
                Assert.False(fabrica.CriarConfigEstacaoService().Salvar(9, "PDV", "Rodape", new string('x', 401)).Success);
                Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CONFIGESTACAO WHERE CODIGOESTACAO = 9")));

                // The size type was inserted unpublished, so the result carries a
                // CatalogSyncException instead of a model; it is read without _db.Ok.
                var mudanca = fabrica.CriarChangeService(null).CreateSizeChange(MudancaDeTamanho($"{{\"CODIGOPRODUTOPERSONALIZADO\":{codTipo}}}"));
                Assert.IsType<CatalogSyncException>(mudanca.Exception); // held back until the size type is published
            }
        }
    }
}
