/*
 * Integration tests that drive the Meta WhatsApp client against a local loopback HTTP server and
 * drive the TEF transaction service against the shared fixture database. Each Meta test queues
 * canned replies on the loopback server in the order the client will call it, then reads back the
 * recorded requests by index to check paths, headers and JSON bodies. The TEF tests seed an order
 * and a payment method with raw SQL. They then insert transactions, confirm or reverse them, and
 * register payments, checking the persisted columns with direct queries.
 */
using System;
using System.Linq;
using System.Threading;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.Diversos;
using Consumer.ServiceAbstractions.Services.Meta.MetaModels;
using Consumer.Services.Meta;
using Consumer.Services.Meta.Templates;
using Consumer.TefAbstractions;
using MetaCloud.Api.Exceptions;
using Tests.Shared;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>WhatsApp templates and messages through Meta, and TEF transactions recorded, confirmed and paid.</summary>
    [Collection(ServicosCollection.Name)]
    public class MetaTefTests
    {
        /// <summary>
        /// Fixture shared across the collection; it supplies factories, SQL helpers and Ok, which
        /// is used below to unwrap a successful result and expose its Model.
        /// </summary>
        private readonly ServicosFixture _db;
        public MetaTefTests(ServicosFixture db) { _db = db; }

        /// <summary>The services the POS reaches through ServiceCreator (TEF, Smart Delivery, auth).</summary>

        private static RascunhoTemplateMeta Rascunho(string nome) => new RascunhoTemplateMeta
        {
            NomeTecnico = nome,
            Corpo = "  Oi {{primeironome}}, seu prato {{produtopreferido}} espera por você hoje.  ",
            Rodape = " Loja 6000 ",
            IncluirImagem = true,
            IncluirBotaoCupom = true,
            CodigoCupomExemplo = " volta10 ",
            IncluirBotaoCardapio = true,
            LinkCardapio = "https://cardapio.exemplo/6000"
        };

        [Fact]
        public void Configuracao_meta_guardada_cifrada_cria_template_e_envia_mensagem()
        {
            using (var fabrica = _db.Fabrica())
            using (var meta = new LoopbackServer())
            {
                // Only this service's save and read of the configuration are tested here; the null
                // argument is passed as given.
                var servico = fabrica.CriarMetaService(null);
                _db.Ok(servico.SaveMetaConfigurations(new MetaConfigurations { AccessToken = "tok-6000", WabaId = "WABA6000", PhoneNumberId = "PHONE6000" }));
                // The stored token must differ from the plain text, so the round trip below proves
                // it is decrypted on read rather than kept as entered.
                Assert.NotEqual("tok-6000", _db.Sql("SELECT VALOR FROM CONFIGURACAOTEXTO WHERE PARAMETRO = 'MetaAccessToken'")?.ToString());
                var lida = _db.Ok(servico.GetMetaConfigurations()).Model;
                Assert.Equal(("tok-6000", "WABA6000", "PHONE6000"), (lida.AccessToken, lida.WabaId, lida.PhoneNumberId));

                // The API built from the factory picks up the saved token, WABA and phone IDs;
                // only its base address is redirected to the loopback server.
                var api = new MetaServicesApi(fabrica).MetaCloudApi;
                api.GraphApiAddress = meta.BaseAddress + "/v24.0/";
                // Replies are served in queue order, so the first answers the template creation
                // and the second answers the message send; swapping the two calls would mismatch
                // them.
                meta.Reply(200, "{\"id\":\"T6000\",\"status\":\"PENDING\",\"category\":\"MARKETING\"}");
                meta.Reply(200, "{\"messages\":[{\"id\":\"wamid.6000\"}]}");

                api.CreateTemplateAsync(MontadorTemplateMeta.Montar(Rascunho("cupom_6000"), "4::handle6000"), CancellationToken.None).GetAwaiter().GetResult();
                // Recorded requests are indexed in arrival order, matching the two queued replies.
                var criar = meta[0];
                Assert.Equal("/v24.0/WABA6000/message_templates", criar.Path);
                Assert.Equal("Bearer tok-6000", criar.Header("Authorization"));
                // The body must carry named parameters with the example value Maria, the coupon
                // sample trimmed and uppercased from " volta10 " to VOLTA10, and the footer
                // trimmed from " Loja 6000 ".
                foreach (var trecho in new[] { "\"cupom_6000\"", "\"NAMED\"", "4::handle6000", "\"primeironome\"", "\"Maria\"", "\"VOLTA10\"", "\"Loja 6000\"", "https://cardapio.exemplo/6000" })
                    Assert.Contains(trecho, criar.Body);
                // The body text is trimmed, so the two leading spaces of the draft must not reach
                // Meta.
                Assert.DoesNotContain("  Oi", criar.Body);

                // The two template parameters must line up with the customer data fields, and
                // coupon 6000 goes into the button at index 0.
                var campanha = new CampanhaModel { NomeTemplate = "cupom_6000", ParametrosTemplate = "primeironome,produtopreferido", CodigoCupom = 6000, IndiceBotaoCupom = 0 };
                // The first name is taken from a padded, double-spaced full name: "  Ana  Souza"
                // is expected to yield Ana.
                var dados = new DadosMensagem { NomeCliente = "  Ana  Souza", ProdutoPreferido = "Pizza 6000" };
                var envio = EnvioCampanhaMeta.MontarRequest(campanha, dados, "(11) 98765-6000", "MID6000");
                Assert.True(EnvioCampanhaMeta.ValidarRequest(campanha, envio, out var esperados, out var recebidos));
                // Expected counts the campaign's listed parameters; received counts those actually
                // built into the request, here 2 and 2.
                Assert.Equal((2, 2), (esperados, recebidos));
                var enviado = api.SendMessageAsync(envio, CancellationToken.None).GetAwaiter().GetResult();
                Assert.True(enviado.Success, enviado.Error);
                var mensagem = meta[1];
                Assert.Equal("/v24.0/PHONE6000/messages", mensagem.Path);
                // The phone "(11) 98765-6000" must be sent as 5511987656000, the language as
                // pt_BR, and the coupon code 6000 as a JSON string.
                foreach (var trecho in new[] { "5511987656000", "\"cupom_6000\"", "pt_BR", "MID6000", "\"Ana\"", "Pizza 6000", "\"6000\"" })
                    Assert.Contains(trecho, mensagem.Body);
            }
        }

        [Fact]
        public void Regras_do_rascunho_do_envio_e_das_falhas_da_meta()
        {
            // Draft rules: name pattern and uniqueness, variables at the edges, repeated, uppercase, footer variable, menu link.
            var ruim = new RascunhoTemplateMeta
            {
                NomeTecnico = "cupom_6001",
                Corpo = "{{primeironome}} {{PrimeiroNome}} e {{primeironome}}",
                Rodape = "Até {{primeironome}}",
                IncluirBotaoCardapio = true,
                LinkCardapio = "http://inseguro.exemplo"
            };
            // The existing name is given in uppercase, so the duplicate check must ignore case to
            // flag cupom_6001.
            var itens = ValidadorRascunhoTemplateMeta.Validar(ruim, new[] { "CUPOM_6001" });
            var pendencias = ValidadorRascunhoTemplateMeta.DescreverPendencias(itens);
            foreach (var trecho in new[] { "Já existe um modelo chamado cupom_6001", "não pode começar com variável", "não pode terminar com variável",
                                           "Escreva em minúsculas: {{primeironome}}", "Use cada variável uma vez", "rodapé não aceita variáveis", "precisa começar com https://" })
                Assert.Contains(trecho, pendencias);
            var bom = Rascunho("cupom_6002");
            // Rascunho turns the image option on, and no image sample handle is supplied to the
            // validator.
            Assert.False(ItemAnaliseTemplate.PermiteContinuar(ValidadorRascunhoTemplateMeta.Validar(bom, new[] { "outro" }))); // image sample missing
            bom.IncluirImagem = false;
            Assert.True(ItemAnaliseTemplate.PermiteContinuar(ValidadorRascunhoTemplateMeta.Validar(bom, new[] { "outro" })));

            // "Promoção -- Julho!" reduces to promocao_julho; that name and, ignoring case,
            // promocao_julho_2 are taken, so the next free suffix is 3.
            Assert.Equal("promocao_julho_3", NomeTecnicoTemplate.Gerar("Promoção -- Julho!", new[] { "promocao_julho", "PROMOCAO_JULHO_2" }));
            // A name with no usable characters falls back to modelo_consumer, and a null list of
            // existing names is accepted.
            Assert.Equal("modelo_consumer", NomeTecnicoTemplate.Gerar("!!!", null));
            // An empty image handle is rejected when the draft includes an image.
            Assert.Throws<ArgumentException>(() => MontadorTemplateMeta.Montar(Rascunho("cupom_6003"), ""));

            // A missing customer value leaves a blank parameter, which the send check refuses; no body or button without data.
            var campanha = new CampanhaModel { NomeTemplate = "cupom_6004", ParametrosTemplate = "produtopreferido" };
            // Empty customer data and a null media ID.
            var envio = EnvioCampanhaMeta.MontarRequest(campanha, new DadosMensagem(), "11987656004", null);
            // Validation fails because the one listed parameter was built blank, yet it is still
            // counted as received.
            Assert.False(EnvioCampanhaMeta.ValidarRequest(campanha, envio, out _, out var recebidos));
            Assert.Equal(1, recebidos);
            Assert.Single(envio.Template.Components);

            // Media stays reusable only while strictly younger than 25 days: 25 days minus one
            // minute passes, exactly 25 days fails, and a timestamp in the future also fails.
            var agora = new DateTime(2024, 6, 30, 12, 0, 0);
            Assert.True(EnvioCampanhaMeta.PodeReaproveitarMidia("m", agora.AddDays(-25).AddMinutes(1), agora));
            Assert.False(EnvioCampanhaMeta.PodeReaproveitarMidia("m", agora.AddDays(-25), agora));
            Assert.False(EnvioCampanhaMeta.PodeReaproveitarMidia("m", agora.AddMinutes(1), agora));

            // Meta refusals become merchant text: subcode first, then the code.
            using (var meta = new LoopbackServer())
            {
                // Built directly from token, phone ID and WABA ID, without saved configuration,
                // pointing at the loopback server.
                var api = new MetaCloud.Api.Services.MetaCloudApi("tok", "PHONE6005", "WABA6005") { GraphApiAddress = meta.BaseAddress + "/v24.0/" };
                meta.Reply(400, "{\"error\":{\"message\":\"dup\",\"code\":100,\"error_subcode\":2388024}}");
                meta.Reply(401, "{\"error\":{\"message\":\"expired\",\"code\":190}}");
                // Create consumes the first queued reply (400 with subcode 2388024) and the
                // template listing consumes the second (401 with code 190); both surface as
                // MetaApiException.
                var dup = Assert.Throws<MetaApiException>(() => api.CreateTemplateAsync(MontadorTemplateMeta.Montar(Rascunho("cupom_6005"), "h"), CancellationToken.None).GetAwaiter().GetResult());
                Assert.StartsWith("Já existe um modelo com esse nome", TradutorErroMeta.Traduzir(dup));
                var expirado = Assert.Throws<MetaApiException>(() => api.GetAllTemplatesAsync(CancellationToken.None).GetAwaiter().GetResult());
                Assert.StartsWith("A conexão com a Meta expirou", TradutorErroMeta.Traduzir(expirado));
            }
        }

        /// <summary>
        /// Settable implementation of the payment definitions interface, so each test can fill only
        /// the fields it needs.
        /// </summary>
        private sealed class DefPagamento : ITefDefinicoesPagamento
        {
            public string TipoTransacao { get; set; }
            public int? CodigoCaixa { get; set; }
            public int? CodigoPedido { get; set; }
            public int CodigoFormaPagamento { get; set; }
            public short? OperadoraCartao { get; set; }
            public decimal Valor { get; set; }
            public int NumeroParcelas { get; set; }
            public string Observacao { get; set; }
        }

        /// <summary>
        /// Builds a card sale that requires confirmation, with a fixed provider, acquirer tax ID,
        /// NSU and authorization code, so repeated inserts resolve to the same acquirer.
        /// </summary>
        private static TefTransacao Transacao(string ponto, string refLocal, string operacao = "VENDA") => new TefTransacao
        {
            PontoCaptura = ponto, Operacao = operacao, RequerConfirmacao = "1", NomeProvedor = "REDE6000", RefTransacaoLocal = refLocal,
            RefTransacaoProvedor = "600123", CodigoAutorizacao = "AUT6000", Valor = "5000", CartaoNome = "VISA CREDITO", CnpjAdquirente = "60000000000160",
            TipoTransacao = "TEF"
        };

        [Fact]
        public void Transacao_tef_registrada_confirmada_e_paga_no_pedido()
        {
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG) VALUES (6010, CURRENT_TIMESTAMP, 'TEF 6010', 'B')");
            var forma = _db.Inserir("INSERT INTO FORMASPAGAMENTO (DESCRICAO, ATIVO) VALUES ('Cartão 6010', 1)");
            using (var tef = _db.Criador().CriarTefTransacaoService())
            {
                // Inserting returns the new transaction code and records the acquirer under the
                // provider name as its SIGLA.
                var codigo = _db.Ok(tef.Inserir(Transacao("PDV6010", "LOC6010"))).Model;
                Assert.Equal("REDE6000", _db.Sql("SELECT SIGLA FROM TEFADQUIRENTE WHERE CODIGO = (SELECT CODIGOADQUIRENTE FROM TEFTRANPAYGO WHERE CODIGO = @p0)", codigo));
                // The transaction requires confirmation, so it stays pending for its capture point
                // until confirmed.
                Assert.Equal(codigo, _db.Ok(tef.ListarPendentes("PDV6010")).Model.Single().ID);

                // The transaction is found by capture point plus local reference, not by its code.
                _db.Ok(tef.Atualizar("PDV6010", new TefAtualizacaoTransacao
                    { TranAtual = new TefSituacaoTransacao { ReferenciaTransacaoLocal = "LOC6010", Status = StatusTransacao.Confirmado, TipoConfirmacao = "AUTO" } }));
                Assert.Empty(_db.Ok(tef.ListarPendentes("PDV6010")).Model);
                // Confirmation must set STATUS to 1, stamp CONFIRMADOEM and store the confirmation
                // type.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT STATUS FROM TEFTRANPAYGO WHERE CODIGO = @p0 AND CONFIRMADOEM IS NOT NULL AND TIPOCONFIRMACAO = 'AUTO'", codigo)));

                // The observation is padded on purpose, and the definition leaves TipoTransacao
                // unset.
                var pagamento = _db.Ok(tef.RegistrarPagamento(codigo, new DefPagamento
                    { CodigoPedido = pedido, CodigoFormaPagamento = forma, Valor = 50m, NumeroParcelas = 2, Observacao = " sem troco " })).Model;
                var linha = _db.Sql("SELECT BANDEIRAMFE || '|' || ADQUIRENTEMFE || '|' || NSUTRANSACAO || '|' || NUMEROAUTORIZACAOCARTAO || '|' || OBSERVACAO || '|' || NROPARCELA || '|' || CODTEFTRANPAYGO FROM PAGAMENTOS WHERE CODIGO = @p0", pagamento);
                // The payment copies the brand VISA out of "VISA CREDITO", along with the
                // acquirer, NSU and authorization. It stores the observation as "TEF - sem troco"
                // and the installment count, and links back to the transaction.
                Assert.Equal($"VISA|REDE6000|600123|AUT6000|TEF - sem troco|2|{codigo}", linha);
                // The payment must also point at a card operator row named VISA.
                Assert.Equal("VISA", _db.Sql("SELECT O.NOME FROM PAGAMENTOS P JOIN OPERADORACARTAO O ON O.CODIGO = P.OPERADORACARTAO WHERE P.CODIGO = @p0", pagamento));
            }
        }

        [Fact]
        public void Cancelamento_tef_estorna_a_venda_pix_leva_a_operadora_e_codigos_desconhecidos_falham()
        {
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG) VALUES (6020, CURRENT_TIMESTAMP, 'TEF 6020', 'B')");
            var forma = _db.Inserir("INSERT INTO FORMASPAGAMENTO (DESCRICAO, ATIVO) VALUES ('Pix 6020', 1)");
            using (var tef = _db.Criador().CriarTefTransacaoService())
            {
                var venda = _db.Ok(tef.Inserir(Transacao("PDV6020", "LOC6020"))).Model;
                // The cancellation reuses the sale's provider and tax ID, so it must resolve to
                // the same acquirer row.
                var cancelamento = _db.Ok(tef.Inserir(Transacao("PDV6020", "LOC6021", "CANCELAMENTO"))).Model;
                // The same acquirer is found again by its tax ID, not created twice.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(DISTINCT CODIGOADQUIRENTE) FROM TEFTRANPAYGO WHERE PONTOCAPTURA = 'PDV6020'")));

                // One update confirms the cancellation and marks the original sale as reversed,
                // each identified by its local reference.
                _db.Ok(tef.Atualizar("PDV6020", new TefAtualizacaoTransacao
                {
                    TranAtual = new TefSituacaoTransacao { ReferenciaTransacaoLocal = "LOC6021", Status = StatusTransacao.Confirmado },
                    TranOriginal = new TefSituacaoTransacao { ReferenciaTransacaoLocal = "LOC6020", Status = StatusTransacao.Estornado }
                }));
                // The reversed sale gets STATUS 2, an ESTORNADOEM timestamp and CODIGOESTORNO
                // pointing at the cancellation's code.
                Assert.Equal(cancelamento, Convert.ToInt64(_db.Sql("SELECT CODIGOESTORNO FROM TEFTRANPAYGO WHERE CODIGO = @p0 AND STATUS = 2 AND ESTORNADOEM IS NOT NULL", venda)));
                Assert.NotNull(_db.Ok(tef.Selecionar(venda)).Model.EstornadoEm);
                Assert.Equal(venda, _db.Ok(tef.Selecionar("PDV6020", "LOC6020")).Model.ID);

                // A PIX sale needs no confirmation and carries no authorization code, card name or
                // acquirer tax ID.
                var pix = _db.Ok(tef.Inserir(new TefTransacao { PontoCaptura = "PDV6020", Operacao = "VENDA", RequerConfirmacao = "0", NomeProvedor = "PIX6020", RefTransacaoLocal = "LOC6022", RefTransacaoProvedor = "E600", TipoTransacao = "PIX" })).Model;
                // The operator is inserted here and passed explicitly in the payment definition.
                var operadora = Convert.ToInt16(_db.Inserir("INSERT INTO OPERADORACARTAO (NOME, CODIGOFISCAL) VALUES ('PIX6020', 0)"));
                var pagamento = _db.Ok(tef.RegistrarPagamento(pix, new DefPagamento
                    { TipoTransacao = "PIX", CodigoPedido = pedido, CodigoFormaPagamento = forma, OperadoraCartao = operadora, Valor = 20m, NumeroParcelas = 1 })).Model;
                // The PIX payment's observation is just PIX with no separator, its operator is the
                // one passed in, and its NSU is left empty.
                Assert.Equal($"PIX|{operadora}|", _db.Sql("SELECT OBSERVACAO || '|' || OPERADORACARTAO || '|' || COALESCE(NSUTRANSACAO, '') FROM PAGAMENTOS WHERE CODIGO = @p0", pagamento));

                // Unknown negative codes come back as unsuccessful results rather than exceptions,
                // for lookup, cancellation and payment alike.
                Assert.False(tef.Selecionar(-6020L).Success);
                Assert.False(tef.RegistrarCancelamento(-6020, cancelamento).Success);
                Assert.False(tef.RegistrarPagamento(-6020, new DefPagamento()).Success);
            }
        }
    }
}
