/*
 * Runs the general services (stations, the operations log, backup history and execution state,
 * contacts, notifications, the message queue and print jobs) against the shared database. Each
 * test saves through a service built from a factory and reads back through the same service, and
 * often checks the raw row by SQL as well. Names carry a test tag such as "-1910", so the list
 * assertions filter out the rows other tests leave behind.
 */
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.ServiceAbstractions.Services.Geral.LogModels;
using Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels;
using Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Stations, the operations log, backup history, contacts, notifications, the message queue and print jobs: the models the services copy by name.</summary>
    [Collection(ServicosCollection.Name)]
    public class ModelosServicosTests
    {
        /// <summary>
        /// Rows written here stay in the shared database, so every name and tag is unique to its
        /// test.
        /// </summary>
        private readonly ServicosFixture _db;
        public ModelosServicosTests(ServicosFixture db) { _db = db; }

        [Fact]
        public void Estacoes_listam_codigo_e_nome()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarEstacaoService(null);
                // SelecionarOuCadastrar returns a nullable code, and a name given in capitals is
                // stored in lower case. The list therefore shows "caixa-1910", sorted by name
                // after "balcao-1910".
                var caixa = _db.Ok(servico.SelecionarOuCadastrar("CAIXA-1910")).Model.Value;
                var balcao = _db.Ok(servico.SelecionarOuCadastrar("balcao-1910")).Model.Value;

                var lista = _db.Ok(servico.Listar()).Model.Where(e => e.Nome.EndsWith("-1910")).Select(e => (e.Codigo, e.Nome));
                Assert.Equal(new[] { (balcao, "balcao-1910"), (caixa, "caixa-1910") }, lista);
                Assert.Equal("caixa-1910", _db.Ok(servico.Selecionar(caixa)).Model.Nome);
            }
        }

        [Fact]
        public void Log_salvo_le_se_de_volta_e_alterado_pelo_codigo()
        {
            var codUsuario = _db.Usuario("log1911");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarLogService(null);
                // The first save assigns the code and the operation time, and the row is written
                // under the given login user.
                var salvo = _db.Ok(servico.Salvar(new LogDto { CodigoUsuarioLogin = codUsuario, CodigoUsuarioAdmin = codUsuario, Motivo = "Cancelou item 1911" })).Model;
                Assert.True(salvo.Codigo > 0 && salvo.DataHoraOperacao.HasValue);
                Assert.Equal((object)"Cancelou item 1911", _db.Sql("SELECT MOTIVO FROM LOG WHERE CODIGO = @p0 AND CODIGOUSUARIOLOGIN = @p1", salvo.Codigo, codUsuario));

                salvo.Motivo = "Cancelou item 1911 a pedido";
                // Saving a DTO that already has a code updates that row rather than inserting a
                // new one.
                Assert.Equal("Cancelou item 1911 a pedido", _db.Ok(servico.Salvar(salvo)).Model.Motivo);
                Assert.Equal((object)"Cancelou item 1911 a pedido", _db.Sql("SELECT MOTIVO FROM LOG WHERE CODIGO = @p0", salvo.Codigo));
            }
        }

        [Fact]
        public void Historico_de_backup_e_situacao_das_execucoes_gravam_e_leem()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarManutencaoBDService(null);
                // InserirHistorico returns a nullable code, which is unwrapped with .Value in the
                // comparison below.
                var codigo = _db.Ok(servico.InserirHistorico(new NovoHistoricoBackupDto
                    { Arquivo = "bd-1912.fbk", Pasta = "/var/backups", Status = BackupStatusOptions.BackupCompleted.ToString(), Versao = "1.9.1.2" })).Model;

                // The entry is found by its version; a lookup with version 0.1 finds nothing and
                // gives a null model.
                var lido = _db.Ok(servico.SelecionarUltimoHistoricoValido(new Version(1, 9, 1, 2))).Model;
                Assert.Equal((codigo.Value, "bd-1912.fbk", "/var/backups", "1.9.1.2"), (lido.Codigo, lido.Arquivo, lido.Pasta, lido.Versao));
                Assert.Null(_db.Ok(servico.SelecionarUltimoHistoricoValido(new Version(0, 1))).Model);

                // The one state row, under the key FinanceiroTests gives it, so the report updates it.
                _db.Sql("UPDATE OR INSERT INTO SITUACAOBACKUP (CODIGO) VALUES (1) MATCHING (CODIGO)");
                _db.Ok(servico.ReportarExecucaoBackup(new ExecucaoBackupParam { ResultadoUltimaTentativa = "Erro 1912", NumeroErrosPosUltimoSucesso = 2 }));
                var info = _db.Ok(servico.ObterInfoExecucao()).Model;
                Assert.Equal(("Erro 1912", 2), (info.ResultadoUltimaTentativa, info.NumeroErrosPosUltimoSucesso));
                // The report also records when the attempt happened.
                Assert.NotNull(info.UltimaTentativaEm);
            }
        }

        [Fact]
        public void Contatos_criados_leem_se_e_salvar_o_detalhe_nao_muda_o_saldo()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarContatoService(null);
                // The first contact sets a credit limit of 50 with selling past the limit not
                // blocked. The second sets an address and blocks selling past the limit.
                var ana = _db.Ok(servico.Salvar(new ContatoDto { Nome = "Ana 1913", Tipo = "CF", FonePrincipal = "11913", BloquearVendaAposLimite = "N", LimiteCreditoContaCorrente = 50m })).Model;
                var bia = _db.Ok(servico.Salvar(new ContatoDto { Nome = "Bia 1913", Tipo = "CF", Endereco = "Rua 1913", Numero = "7", BloquearVendaAposLimite = "S" })).Model;

                var info = _db.Ok(servico.SelecionarInfo(ana)).Model;
                Assert.Equal((ana, "Ana 1913", "11913"), (info.Codigo, info.Nome, info.FonePrincipal));
                var detalhe = _db.Ok(servico.SelecionarDetalhe(bia)).Model;
                // ArquivarFiado was never set, yet it reads back as "N".
                Assert.Equal(("Bia 1913", "Rua 1913", "7", "S", "N"), (detalhe.Nome, detalhe.Endereco, detalhe.Numero, detalhe.BloquearVendaAposLimite, detalhe.ArquivarFiado));
                Assert.Equal(50m, _db.Ok(servico.SelecionarDetalhe(ana)).Model.LimiteCreditoContaCorrente);

                // The balance is set straight in the table, so the next save shows whether Salvar
                // overwrites it from the detail; it must stay 30.
                _db.Sql("UPDATE CONTATOS SET SALDOATUALCONTACORRENTE = 30 WHERE CODIGO = @p0", bia);
                detalhe.Nome = "Beatriz 1913";
                _db.Ok(servico.Salvar(detalhe));
                Assert.Equal("Beatriz 1913", _db.Ok(servico.SelecionarInfo(bia)).Model.Nome);
                Assert.Equal(30m, Convert.ToDecimal(_db.Sql("SELECT SALDOATUALCONTACORRENTE FROM CONTATOS WHERE CODIGO = @p0", bia)));
            }
        }

        [Fact]
        public void Notificacoes_listam_se_ate_expirarem()
        {
            using (var fabrica = _db.Fabrica())
            {
                // Pesquisar takes a station code, so one is registered for this test.
                var estacao = _db.Ok(fabrica.CriarEstacaoService(null).SelecionarOuCadastrar("pdv-1914")).Model.Value;
                var servico = fabrica.CriarNotificacaoService(null);
                foreach (var tag in new[] { "pix-1914", "nfce-1914" })
                    _db.Ok(servico.Inserir(new NovaNotificacaoInfo { Tag = tag, Titulo = "Aviso " + tag, Mensagem = "Veja " + tag, ExpiraEm = DateTime.Now.AddHours(1) }));

                var lista = _db.Ok(servico.Pesquisar(estacao)).Model.Where(n => n.Tag.EndsWith("-1914")).ToList();
                // The list keeps insertion order: pix first, then nfce.
                Assert.Equal(new[] { ("pix-1914", "Aviso pix-1914", "Veja pix-1914"), ("nfce-1914", "Aviso nfce-1914", "Veja nfce-1914") },
                    lista.Select(n => (n.Tag, n.Titulo, n.Mensagem)));
                Assert.All(lista, n => Assert.True(n.Codigo > 0 && n.InseridaEm > DateTime.MinValue));

                // Expiring by tag hides that notice at once, while the other stays listed.
                _db.Ok(servico.ExpirarPorTag("pix-1914"));
                Assert.Equal(new[] { "nfce-1914" }, _db.Ok(servico.Pesquisar(estacao)).Model.Select(n => n.Tag).Where(t => t.EndsWith("-1914")));
            }
        }

        [Fact]
        public void Mensagens_da_fila_listam_com_seus_campos()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarFilaMensagemService(null);
                _db.Ok(servico.InserirMensagem(new NovaMensagemDto { Tag = "fila-1915", Nome = "entregas", Mensagem = "{\"pedido\":1}" }));
                // Two messages under one tag and name, in the order the queue must hand them out.
                _db.Ok(servico.InserirMensagem(new NovaMensagemDto { Tag = "fila-1915", Nome = "entregas", Mensagem = "{\"pedido\":2}" }));

                var primeira = _db.Ok(servico.SelecionarPrimeira("fila-1915")).Model;
                // A message that has not been taken yet has a NumeroRetirada of 0.
                Assert.Equal(("entregas", "{\"pedido\":1}", 0), (primeira.Nome, primeira.Mensagem, primeira.NumeroRetirada));
                _db.Ok(servico.Expirar(primeira.Id, "entregue"));
                Assert.Equal("{\"pedido\":2}", _db.Ok(servico.SelecionarPrimeira("fila-1915")).Model.Mensagem); // the expired one is skipped

                var fila = _db.Ok(servico.ListarFila(new ListagemFilaParam { Tag = "fila-1915" })).Model;
                // ListarFila includes expired messages and lists the newest first.
                Assert.Equal(new[] { "{\"pedido\":2}", "{\"pedido\":1}" }, fila.Select(m => m.Mensagem));
                var expirada = fila.Single(m => m.Id == primeira.Id);
                // Expiring a message stores the given note and sets its expiry.
                Assert.Equal(("entregue", true), (expirada.Observacao, expirada.ExpiraEm.HasValue));
                Assert.Null(fila.Single(m => m.Id != primeira.Id).ExpiraEm);
            }
        }

        [Fact]
        public void Impressao_pendente_mostra_pedido_e_tipo()
        {
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME) VALUES (1916, CURRENT_TIMESTAMP, 'Mesa 1916')");
            // A contact with a name only, recorded as the logged-in contact of the print job.
            var garcom = _db.Cliente("Garcom 1916");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarPedidoImpressaoService(null);
                _db.Ok(servico.Criar(pedido, new NovaImpressaoParam { Tipo = TiposImpressao.Cozinha, Origem = OrigensImpressao.Automatica, Situacao = SituacoesImpressao.Autorizado, CodigoContatoLogado = garcom }));

                var pendente = _db.Ok(servico.ListarPendentes(1000)).Model.Single(i => i.CodigoPedido == pedido);
                Assert.Equal(((short)TiposImpressao.Cozinha, (short)SituacoesImpressao.Autorizado), (pendente.CodigoTipoImpressao, pendente.CodigoSituacaoImpressao));
                // The task's Result blocks until it finishes.
                var dto = _db.Ok(servico.SelecionarAsync(pendente.Codigo).Result).Model;
                Assert.Equal((pedido, garcom), (dto.CodigoPedido, dto.CodigoContatoLogado.Value));

                _db.Ok(servico.MarcarComoProcessado(pendente.Codigo));
                // Once processed, the job leaves the pending list.
                Assert.DoesNotContain(_db.Ok(servico.ListarPendentes(1000)).Model, i => i.CodigoPedido == pedido);
            }
        }
    }
}
