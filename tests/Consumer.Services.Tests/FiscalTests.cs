/*
 * Integration tests for the fiscal services, run against a shared database fixture. Most tests
 * first write CONFIG, CONFIGNFCE, series and invoice-info rows with SQL. They then drive
 * NFCeService, NFeService, ConteudoService, InfoService, NFService or the tax calculator, and
 * check both the returned models and the rows left in the database. NotaVenda and Item build one
 * fixed sale whose figures (items 70.00, discount 5.00, note 65.00) recur in the assertions.
 * Estacao resets the station's series row so that each test can predict the next note number. The
 * contingency test switches its station and component settings back before it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALVONO.Common.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFConfigModels;
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using Consumer.Services.Fiscal;
using Consumer.Services.Fiscal.Info;
using Consumer.Services.Fiscal.NFCe;
using Consumer.Services.Fiscal.NFe;
using CYSAREX.Componente.Fiscal;
using MelvoLix.Commom;
using MelvoLix.Commom.NFeNFCe;
using NFCeDataSetX;
using NFCeX;
using NFeDataSetX;
using NFeX;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// NFC-e: the document built from the stored invoice info (NFINFO), its emission, cancellation,
    /// voiding and contingency through the fiscal component's stand-in, which sends nothing (cStat 8880).
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class FiscalTests
    {
        /// <summary>
        /// The fixture is shared through the xUnit collection, so rows written here stay visible to
        /// the other tests of that collection.
        /// </summary>
        private readonly ServicosFixture _db;
        public FiscalTests(ServicosFixture db) { _db = db; }

        /// <summary>
        /// The emitter CNPJ as the services return it: digits only. CONFIG stores the same number
        /// with its punctuation, and the test asserts the unformatted form.
        /// </summary>
        private const string Cnpj = "11222333000181";

        /// <summary>The single CONFIG/CONFIGNFCE rows (emission through the component, homologation, Simples Nacional).</summary>
        private void Configuracao(int regime = 1)
        {
            // UPDATE OR INSERT ... MATCHING (CODIGO) makes these writes repeatable, so every test
            // can call Configuracao without failing on rows an earlier test already created.
            _db.Sql("UPDATE OR INSERT INTO CONFIG (CODIGO, NOMEESTABELECIMENTO, RAZAOSOCIAL, CNPJ, IE, ENDERECO, NUMERO, COMPLEMENTO, BAIRRO, CIDADE, UF, CEP, TELEFONE, CODIGOMUNICIPIO) " +
                    "VALUES (1, 'Cantina 4500', 'Cantina Fiscal 4500 Ltda', '11.222.333/0001-81', '111.111.111.111', 'Rua Fiscal', '45', '', 'Centro', 'Sao Paulo', 'SP', '01001-000', '(11) 4500-4500', 3550308) MATCHING (CODIGO)");
            // The regime argument fills REGIMETRIBUTARIO; every shown call uses the default 1.
            // CNPJESCRITORIOCONTABIL is the value the first test reads back as CNPJ_GA02.
            _db.Sql("UPDATE OR INSERT INTO CONFIGNFCE (CODIGO, UTILIZANFCE, REGIMETRIBUTARIO, EMITENFVIACOMPONENTE, MODELODOCUMENTOFISCAL, AMBIENTE, AMBIENTENFE, CSCID, CSCTOKEN, CNPJESCRITORIOCONTABIL, DATAINICIALUSO) " +
                    "VALUES (1, 1, @p0, 1, 1, 2, 2, '1', 'TOKEN4500', '99888777000166', '2020-01-01') MATCHING (CODIGO)", regime);
            // NFINFO rows built by NotaVenda point at this NFTIPO code 1 through CODNFTIPO.
            _db.Sql("UPDATE OR INSERT INTO NFTIPO (CODIGO, NOME) VALUES (1, 'VENDA') MATCHING (CODIGO)");
        }

        /// <summary>
        /// Builds new component objects on each call, with the same emitter CNPJ as CONFIG.
        /// </summary>
        private static ParametroServicoComponenteNFCe Componente() =>
            new ParametroServicoComponenteNFCe { NFCe = new spdNFCeX(), NFCeDataSet = new spdNFCeDataSetX(), CnpjConsumer = Cnpj };

        /// <summary>The station the service runs on, with its NFC-e series (45) and last number.</summary>
        private short Estacao(NFCeService servico, int ultimoNumero)
        {
            // The station is looked up by the lower-cased machine station name, the same station
            // the services resolve on their own.
            var estacao = Convert.ToInt16(_db.Sql("SELECT CODIGO FROM ESTACAO WHERE NOME = @p0", CALVONO.Common.Helper.NomeEstacao.ToLower()));
            // Deleting before inserting leaves exactly one model-65 series row for the station,
            // whatever earlier tests left there.
            _db.Sql("DELETE FROM NFSERIE WHERE CODIGOESTACAO = @p0 AND MODELODOCUMENTOFISCAL = 65", estacao);
            // The series is 45, matching B07_SERIE in NotaVenda. NUMERO holds the last number
            // used: with ultimoNumero 4510 the next note gets 4511, and the row is advanced to
            // 4511.
            _db.Sql("INSERT INTO NFSERIE (CODIGOESTACAO, MODELODOCUMENTOFISCAL, SERIE, NUMERO) VALUES (@p0, 65, 45, @p1)", estacao, ultimoNumero);
            return estacao;
        }

        /// <summary>
        /// An order with its stored invoice info: two items (pizza 2 x 30.00, soda 1 x 10.00), ICMS 4.50 on the pizza,
        /// 5.00 discount, total 65.00 paid by card 50.00 + cash 15.00.
        /// </summary>
        private (int pedido, long nfinfo) NotaVenda(int numero, decimal pagoDinheiro = 15m, short indPres = 1)
        {
            // The order's totals, 70 in items and 5 in discount, are what the emitted-notes list
            // later shows as the value 65.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, VALORTOTALITENS, TOTALDESCONTO, STATUSPEDIDO) VALUES (@p0, CURRENT_TIMESTAMP, 70, 5, 0)", numero);
            // A new unit row is inserted on every call, so each sale has its own UN unit.
            var un = _db.Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('UN', 'Unidade 4500')");
            // B08_NNF is stored as 0 because the number is drawn from the station series when the
            // document is generated. B07_SERIE 45 must match the station's series (see the series
            // test). C21_CRT 1 yields CSOSN on the items; B25B_INDPRES comes from indPres.
            // RETURNING CODIGO gives the NFINFO key used by the items and payments.
            var nfinfo = Convert.ToInt64(_db.Sql(
                "INSERT INTO NFINFO (CODNFTIPO, INSERIDOEM, CODPEDIDO, A02_VERSAO, B02_CUF, B03_CNF, B04_NATOP, B06_MOD, B07_SERIE, B08_NNF, B22_TPEMIS, B23_CDV, B11_TPNF, B11A_IDDEST, B12_CMUNFG, " +
                "B24_TPAMB, B25_FINNFE, B25A_INDFINAL, B25B_INDPRES, B25C_INDINTERMED, B26_PROCEMI, B27_VERPROC, C21_CRT, W03_VBC, W04_VICMS, W07_VPROD, W10_VDESC, W16_VNF, W16A_VTOTTRIB, Z03_INFCPL) " +
                "VALUES (1, CURRENT_TIMESTAMP, @p0, '4.00', 35, 4500, 'VENDA', 65, 45, 0, 1, 0, 1, 1, 3550308, 2, 1, 1, @p1, 0, 0, '4.5.0', 1, 25, 4.50, 70, 5, 65, 12.34, 'Pedido 4500') RETURNING CODIGO",
                pedido, indPres));
            // Item values: 2 x 30.00 = 60.00 and 1 x 10.00 = 10.00, which add up to W07_VPROD 70.
            Item(nfinfo, un, 1, "Pizza 4500", "7891234500012", 2, 30m, "102", 25m, 18m, 4.50m);
            Item(nfinfo, un, 2, "Refri 4500", "45001", 1, 10m, "500", 0m, 0m, 0m);
            // Card payment of 50 (YA02_TPAG 3) carrying a card CNPJ, brand and authorization code
            // AUT4500.
            _db.Sql("INSERT INTO NFPAGAMENTO (CODNFINFO, YA01B_INDPAG, YA02_TPAG, YA03_VPAG, YA05_CNPJ, YA06_TBAND, YA07_CAUT) VALUES (@p0, 0, 3, 50, '12345678000199', 1, 'AUT4500')", nfinfo);
            // Cash payment with change 5. With the default 15 the payments add up to 50 + 15 = 65
            // = W16_VNF. With 10 they add up to 60, and generation is refused.
            _db.Sql("INSERT INTO NFPAGAMENTO (CODNFINFO, YA01B_INDPAG, YA02_TPAG, YA03_VPAG, YA09_VTROCO) VALUES (@p0, 0, 1, @p1, 5)", nfinfo, pagoDinheiro);
            return (pedido, nfinfo);
        }

        /// <summary>
        /// Writes one product, its detail with the barcode, and an NFITEM row with its tax rows,
        /// all tied to the given NFINFO.
        /// </summary>
        private void Item(long nfinfo, int un, short n, string nome, string barra, decimal qtd, decimal preco, string csosn, decimal vbc, decimal picms, decimal vicms)
        {
            // The product name is unique per test run, because NotaVenda callers pass numbered
            // names.
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, NCM, CODIGOUNIDADECOMERCIAL, CODIGOETIQUETA, PRECOVENDA, ESTOQUEMINIMO, ESTOQUEATUAL) VALUES (@p0, '21069090', @p1, 0, 0, 0, 0)", nome, un);
            var detalhe = _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, CODIGOBARRA, DATAINSERT) VALUES (@p0, @p1, @p2, CURRENT_TIMESTAMP)", produto, preco, barra);
            // I02_CPROD is "P" plus the product key, and I11_VPROD is qtd x preco. The taxable
            // quantity and unit price reuse @p5 and @p6, so they equal the commercial ones.
            var item = Convert.ToInt64(_db.Sql("INSERT INTO NFITEM (CODNFINFO, CODPRDUTODETALHE, H02_NITEM, I02_CPROD, I04_XPROD, I08_CFOP, I10_QCOM, I10A_VUNCOM, I11_VPROD, I14_QTRIB, I14A_VUNTRIB, I17B_INDTOT) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, 5102, @p5, @p6, @p7, @p5, @p6, 1) RETURNING CODIGO", nfinfo, detalhe, n, "P" + produto, nome, qtd, preco, qtd * preco));
            // The CSOSN code goes into N12_CST. The content service later places it in CSOSN_N12a
            // or CST_N12 according to C21_CRT, and InfoService reads it back as Icms.N12_CST.
            _db.Sql("INSERT INTO NFITEMICMS (CODIGO, N11_ORIG, N13_MODBC, N12_CST, N15_VBC, N16_PICMS, N17_VICMS) VALUES (@p0, 0, 3, @p1, @p2, @p3, @p4)", item, csosn, vbc, picms, vicms);
            // Each tax row reuses the item's CODIGO as its own key. PIS and COFINS both get rate
            // type 'P' and CST 49.
            _db.Sql("INSERT INTO NFITEMPIS (CODIGO, TIPOALIQUOTA, Q06_CST) VALUES (@p0, 'P', '49')", item);
            _db.Sql("INSERT INTO NFITEMCOFINS (CODIGO, TIPOALIQUOTA, S06_CST) VALUES (@p0, 'P', '49')", item);
            _db.Sql("INSERT INTO NFITEMIS (CODIGO) VALUES (@p0)", item);
            _db.Sql("INSERT INTO NFITEMIBSCBS (CODIGO) VALUES (@p0)", item);
        }

        /// <summary>
        /// Only the model, emission type and station are set; the series and number come from the
        /// station's NFSERIE row.
        /// </summary>
        private static EnvioParametroNFCe Envio(short estacao) =>
            new EnvioParametroNFCe { ModeloFiscal = ModelosDocumentoFiscal.NFCe, TipoEmissao = TiposEmissaoNF.Normal, CodigoEstacao = estacao };

        /// <summary>
        /// Generates the send content and checks numbering, emitter data, item coding, totals and
        /// payments, then reads the stored invoice info back.
        /// </summary>
        [Fact]
        public void Monta_o_documento_da_NFCe_a_partir_da_nota_do_pedido()
        {
            Configuracao();
            var (pedido, nfinfo) = NotaVenda(4501);
            using (var fabrica = _db.Fabrica())
            using (var nfce = new NFCeService(fabrica.Logger, fabrica.DbSettings))
            {
                var estacao = Estacao(nfce, 4510);
                // ConteudoService is built on the NFC-e service's own context, so it sees the same
                // data the service uses.
                var conteudo = _db.Ok(new ConteudoService(fabrica.Logger, nfce.Db).GerarConteudoEnvio(nfinfo, Envio(estacao))).Model;

                Assert.Equal(4511, conteudo.nNF_B08);                     // next number of the station's series
                // Generation itself advances the series row from 4510 to 4511, not just the
                // returned model.
                Assert.Equal(4511, Convert.ToInt32(_db.Sql("SELECT NUMERO FROM NFSERIE WHERE CODIGOESTACAO = @p0 AND MODELODOCUMENTOFISCAL = 65", estacao)));
                Assert.Equal(pedido, conteudo.CodigoPedido);
                Assert.Equal(MelvoLix.NFe.FormatosImpressaoDanfe.DanfeNfceEletronica, conteudo.tpImp_B21);
                // CONFIG stores '11.222.333/0001-81' and '01001-000'; the document carries only
                // their digits.
                Assert.Equal(Cnpj, conteudo.BlocoC.CNPJ_C02);
                Assert.Equal("01001000", conteudo.BlocoC.CEP_C13);
                Assert.Equal(RegimesTributarios.SimplesNacional, conteudo.BlocoC.CRT_C21);
                Assert.Equal("99888777000166", conteudo.CNPJ_GA02);
                // NotaVenda writes no NFINFODEST row, so the recipient block stays null.
                Assert.Null(conteudo.BlocoE);

                var pizza = conteudo.ListaItens[0];
                var refri = conteudo.ListaItens[1];
                // The item name is replaced only on the first item; the second keeps its own name.
                Assert.Equal(ConstantesNF.NotaFiscalAmbienteHomologacao, pizza.xProd_I04);   // homologation text on item 1
                Assert.Equal("REFRI 4500", refri.xProd_I04.ToUpper());
                Assert.Equal("7891234500012", pizza.cEAN_I03);
                Assert.Equal("SEM GTIN", refri.cEAN_I03);                 // a 5-digit code is no barcode
                Assert.Equal("102", pizza.CSOSN_N12a);                    // Simples Nacional: CSOSN, not CST
                Assert.Null(pizza.CST_N12);
                Assert.Equal(60m, pizza.vProd_I11);
                Assert.Equal(4.50m, pizza.vICMS_N17);
                Assert.Equal("UN", refri.uCom_I09);

                Assert.Equal(70m, conteudo.vProd_W07);
                Assert.Equal(5m, conteudo.vDesc_W10);
                Assert.Equal(65m, conteudo.vNF_W16);
                Assert.Equal(4.50m, conteudo.vICMS_W04);
                // Payments keep their insertion order: the card payment first, with its
                // authorization, then the cash payment carrying the change.
                Assert.Equal(2, conteudo.ListaPagamentos.Count);
                Assert.True(conteudo.ListaPagamentos[0].ComCartao);
                Assert.Equal("AUT4500", conteudo.ListaPagamentos[0].cAut_YA07);
                Assert.False(conteudo.ListaPagamentos[1].ComCartao);
                Assert.Equal(5m, conteudo.ListaPagamentos[1].vTroco_YA09);
                Assert.Null(conteudo.CNPJ_X04);                           // in-person: no carrier group

                // The stored invoice info reads back with its items, tax groups and payments.
                var info = _db.Ok(new InfoService(fabrica.Logger, nfce.Db).SelecionarDto(nfinfo)).Model;
                Assert.Equal(pedido, info.CodPedido);
                Assert.Equal(65m, info.W16_vNF);
                // Items come back ordered by H02_nItem.
                Assert.Equal(new[] { 1, 2 }, info.Itens.Select(i => (int)i.H02_nItem));
                Assert.Equal("102", info.Itens[0].Icms.N12_CST);
                Assert.Equal(2, info.Pagamentos.Count);
            }
        }

        /// <summary>
        /// Parameter passed to every NFC-e EmitirAsync call here, with its address set to
        /// localhost.
        /// </summary>
        private static MelvoLix.ParametroServicoNeverStop SemNeverStop() => new MelvoLix.ParametroServicoNeverStop { Endereco = "localhost" };

        /// <summary>
        /// Emits through the component and checks the stored NFCE row, the emitted-notes list and
        /// the SOLICNFINFO request record.
        /// </summary>
        [Fact]
        public async Task Emite_pelo_componente_e_guarda_a_nota_com_o_retorno_de_nada_enviado()
        {
            Configuracao();
            var (pedido, nfinfo) = NotaVenda(4502);
            using (var fabrica = _db.Fabrica())
            using (var nfce = new NFCeService(fabrica.Logger, fabrica.DbSettings))
            {
                var estacao = Estacao(nfce, 4520);
                var salva = _db.Ok(await nfce.EmitirAsync(Componente(), SemNeverStop(), Envio(estacao), nfinfo)).Model;

                Assert.Equal(SituacoesNFCe.Rejeitada, salva.Situacao);   // 8880: nothing was sent
                var nota = _db.Ok(nfce.SelecionarNFCe(salva.Codigo)).Model;
                Assert.Equal(pedido, nota.PEDIDO);
                Assert.Equal(nfinfo, nota.CODNFINFO);
                Assert.Equal(45, nota.SERIE);
                // The last number 4520 set by Estacao gives this note 4521.
                Assert.Equal(4521, nota.NUMERO);
                Assert.Equal(70m, nota.SUBTOTAL);
                Assert.Equal(5m, nota.DESCONTO);
                Assert.Equal(65m, nota.VALOR);
                Assert.Equal((short)TiposEmissaoNF.Normal, nota.TIPOEMISSAO);
                Assert.Equal(estacao, nota.CODIGOESTACAO);
                Assert.Equal(Cnpj + "4521" + "45", nota.CHAVEACESSO);    // the stand-in's reply has no key: placeholder

                // The list of emitted notes shows its value worked out from the order (items - discount).
                var emitida = _db.Ok(nfce.ListarNotasEmitidas(new ParametroPesquisaNFCeEmitida
                    { FiltroData = FiltrosDataNFEmitida.EmissaoNota, DataInicio = DateTime.Today, DataTermino = DateTime.Today })).Model.Single(n => n.Codigo == salva.Codigo);
                // Worked from the order: VALORTOTALITENS 70 minus TOTALDESCONTO 5 = 65.
                Assert.Equal(65m, emitida.Valor);
                Assert.Equal(4521, emitida.Numero);

                // The request recorded before the send carries the reply and the stored note.
                Assert.Equal(8880, Convert.ToInt32(_db.Sql("SELECT CODIGOSTATUS FROM SOLICNFINFO WHERE CODNFINFO = @p0", nfinfo)));
                Assert.Equal(salva.Codigo, Convert.ToInt64(_db.Sql("SELECT CODNFCE FROM SOLICNFINFO WHERE CODNFINFO = @p0", nfinfo)));
                Assert.Contains("8880", (string)_db.Sql("SELECT MENSAGEM FROM SOLICNFINFO WHERE CODNFINFO = @p0", nfinfo));
            }
        }

        /// <summary>An emitted note (the stand-in leaves it rejected) of a new order.</summary>
        private async Task<long> NotaEmitida(NFCeService nfce, int numero)
        {
            // Each call builds a new sale, with numero as the order number.
            var (_, nfinfo) = NotaVenda(numero);
            // The series starts at numero x 10, so for 453 the note is numbered 4531.
            var envio = Envio(Estacao(nfce, numero * 10));
            return _db.Ok(await nfce.EmitirAsync(Componente(), SemNeverStop(), envio, nfinfo)).Model.Codigo;
        }

        /// <summary>
        /// Cancellation is refused for a rejected note and for an authorized one the authority does
        /// not confirm. Once RegistrarCancelamento records the event, the note is cancelled and
        /// cannot be cancelled again.
        /// </summary>
        [Fact]
        public async Task Cancela_so_nota_autorizada_e_registra_o_cancelamento()
        {
            Configuracao();
            using (var fabrica = _db.Fabrica())
            using (var nfce = new NFCeService(fabrica.Logger, fabrica.DbSettings))
            {
                var codigo = await NotaEmitida(nfce, 453);
                // The second argument is null here; the refusal comes from the note's state before
                // anything is sent.
                var recusa = await nfce.CancelarAsync(Componente(), null, codigo, "Cliente desistiu da compra 4530");
                Assert.False(recusa.Success);
                Assert.Equal("O status da nota não permite cancelamento.", recusa.ErrorMessage);

                // Authorized after a query: the first protocol is kept.
                _db.Ok(nfce.RegistrarAtualizacao(codigo, SituacoesNFCe.Autorizada, "135240000004531"));
                _db.Ok(nfce.RegistrarAtualizacao(codigo, SituacoesNFCe.Autorizada, "135240000004532"));
                Assert.Equal("135240000004531", _db.Sql("SELECT NUMEROPROTOCOLO FROM NFCE WHERE CODIGO = @p0", codigo));

                // The stand-in sends nothing (8880): the cancellation is refused and the note stays authorized.
                var semEnvio = await nfce.CancelarAsync(Componente(), null, codigo, "Cliente desistiu da compra 4530");
                Assert.False(semEnvio.Success);
                Assert.StartsWith("Cancelamento da nota não permitido (8880-", semEnvio.ErrorMessage);
                // A refused cancellation changes neither the state nor PROTOCOLOCANCELAMENTO.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT SITUACAONFCE FROM NFCE WHERE CODIGO = @p0", codigo)));
                Assert.Equal(DBNull.Value, _db.Sql("SELECT PROTOCOLOCANCELAMENTO FROM NFCE WHERE CODIGO = @p0", codigo));

                // What the authority would confirm is recorded with its event; then no second cancellation.
                _db.Ok(nfce.RegistrarCancelamento(codigo, new EmissorCancelamentoParam
                    { Justificativa = "Cliente desistiu da compra 4530", Protocolo = 135240000004533, CodigoStatus = 135, MensagemStatus = "Evento registrado", EfetivaCancelamento = true }));
                var nota = _db.Ok(nfce.SelecionarNFCe(codigo)).Model;
                // Reload re-reads the row so that the assertions see what RegistrarCancelamento
                // wrote, not the values the context already tracked for this entity.
                nfce.Db.Entry(nota).Reload();
                Assert.Equal((short)SituacoesNFCe.Cancelada, nota.SITUACAONFCE);
                Assert.Equal(135240000004533, nota.PROTOCOLOCANCELAMENTO);
                Assert.Equal("Cliente desistiu da compra 4530", nota.JUSTIFICATIVACANCELAMENTO);
                // The event row is found by note and reply message and carries the status code 135
                // that was passed in.
                Assert.Equal(135, Convert.ToInt32(_db.Sql("SELECT CODIGOSTATUS FROM EVENTONFCE WHERE NFCE = @p0 AND MOTIVO = 'Evento registrado'", codigo)));
                // After cancellation the state no longer allows a cancellation.
                Assert.False((await nfce.CancelarAsync(Componente(), null, codigo, "Outra tentativa 4530")).Success);
            }
        }

        /// <summary>
        /// Covers voiding numbers and offline contingency through the component, then checks that
        /// both operations are refused once component emission is switched off.
        /// </summary>
        [Fact]
        public async Task Inutiliza_e_emite_em_contingencia_somente_pelo_componente()
        {
            Configuracao();
            // A unique temporary folder per run, ending with the directory separator, receives the
            // contingency XML.
            var pasta = Path.Combine(Path.GetTempPath(), "fisc4540-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(pasta);
            // Voids numbers 4541 to 4542 of series 45, with its year and justification.
            var inutilizacao = new ParametrosInutilizacaoNF { Ano = 2024, Serie = 45, NotaInicial = 4541, NotaFinal = 4542, Justificativa = "Falha de sequencia 4540" };
            using (var fabrica = _db.Fabrica())
            {
                using (var nfce = new NFCeService(fabrica.Logger, fabrica.DbSettings))
                {
                    // Voiding: the stand-in answers 8880, which is no 102.
                    var inut = nfce.InutilizarNotas(Componente(), inutilizacao);
                    Assert.False(inut.Success);
                    Assert.StartsWith("Rejeição: '8880 - ", inut.ErrorMessage);

                    // Contingency on in homologation: the note is stored as offline contingency, not sent.
                    var estacao = Estacao(nfce, 4543);
                    // The station setting EmitirNFCeEmContingencia "1" switches emission to
                    // contingency. DiretorioXmlDestinatarioNFCe is where the XML is written.
                    _db.Ok(fabrica.CriarNFConfigService().SalvarConfigEstacao(estacao, new NFConfigEstacao { EmitirNFCeEmContingencia = "1", DiretorioXmlDestinatarioNFCe = pasta }));
                    var (_, nfinfo) = NotaVenda(4544);
                    // Emission still returns a saved note, but in contingency state.
                    var salva = _db.Ok(await nfce.EmitirAsync(Componente(), SemNeverStop(), Envio(estacao), nfinfo)).Model;
                    Assert.Equal(SituacoesNFCe.ContingenciaOffline, salva.Situacao);
                    Assert.Equal(999, Convert.ToInt32(_db.Sql("SELECT SITUACAONFCE FROM NFCE WHERE CODIGO = @p0", salva.Codigo)));
                    Assert.Equal(4544, Convert.ToInt32(_db.Sql("SELECT NUMERO FROM NFCE WHERE CODIGO = @p0", salva.Codigo)));
                    Assert.NotEmpty(Directory.GetFileSystemEntries(pasta));  // the signed XML kept for later

                    // Authorizing it later needs its contingency XML under its key; without it the note stays as it was.
                    Assert.False(nfce.AutorizarEmContingencia(Componente(), salva.Codigo).Success);
                    Assert.Equal(999, Convert.ToInt32(_db.Sql("SELECT SITUACAONFCE FROM NFCE WHERE CODIGO = @p0", salva.Codigo)));
                    // An unknown code (-4540) is reported with the not-found message.
                    Assert.Equal("Não foi possível realizar a autorização da NFCe em contingência. Nota não encontrada!",
                        nfce.AutorizarEmContingencia(Componente(), -4540).ErrorMessage);
                    // Switches contingency off again so that later emissions on this station are
                    // sent normally.
                    _db.Ok(fabrica.CriarNFConfigService().SalvarConfigEstacao(estacao, new NFConfigEstacao { EmitirNFCeEmContingencia = "0" }));
                }

                // Component emission is turned off for the whole CONFIGNFCE table. The finally
                // block turns it back on even if an assertion fails.
                _db.Sql("UPDATE CONFIGNFCE SET EMITENFVIACOMPONENTE = 0");
                try
                {
                    // A new service is created only after the update, for the two refusal checks.
                    using (var semComponente = new NFCeService(fabrica.Logger, fabrica.DbSettings))
                    {
                        Assert.Equal("Não foi possível realizar a inutilização das NFCes, pois não está usando o componente.",
                            semComponente.InutilizarNotas(Componente(), inutilizacao).ErrorMessage);
                        // The overload that takes an access key is refused for the same reason,
                        // before the key is used.
                        Assert.Equal("Não foi possível realizar a autorização da NFCe em contingência, pois não está usando o componente.",
                            semComponente.AutorizarEmContingencia(Componente(), 0, "35240511222333000181650450000045441000045440").ErrorMessage);
                    }
                }
                finally { _db.Sql("UPDATE CONFIGNFCE SET EMITENFVIACOMPONENTE = 1"); }
            }
            // Recursive delete, since the folder holds the XML written during the contingency
            // emission.
            Directory.Delete(pasta, true);
        }

        /// <summary>
        /// Checks generation rules: payment total, CST or CSOSN by regime, carrier group on
        /// delivery, recipient document, series match and unknown info.
        /// </summary>
        [Fact]
        public void Regras_do_documento_serie_pagamentos_regime_transporte_e_destinatario()
        {
            Configuracao();
            using (var fabrica = _db.Fabrica())
            using (var nfce = new NFCeService(fabrica.Logger, fabrica.DbSettings))
            {
                var conteudo = new ConteudoService(fabrica.Logger, nfce.Db);
                var estacao = Estacao(nfce, 4550);

                // Payments must add up to the note's value.
                var (_, mal) = NotaVenda(4551, pagoDinheiro: 10m);
                // GerarConteudoEnvio reports failures in its result instead of throwing, so
                // several messages can be checked through ErrorMessages.
                var falha = conteudo.GerarConteudoEnvio(mal, Envio(estacao));
                Assert.False(falha.Success);
                // Card 50 + cash 10 = 60, against a note value of 65. The change of 5 is not part
                // of the 60.
                Assert.Contains(falha.ErrorMessages, m => m.StartsWith("A soma de pagamentos (60"));

                // Normal regime sends CST; a delivery fills the carrier group with the emitter.
                var (_, entrega) = NotaVenda(4552, indPres: 4);
                // C21_CRT 3 moves the ICMS code from CSOSN_N12a to CST_N12.
                _db.Sql("UPDATE NFINFO SET C21_CRT = 3 WHERE CODIGO = @p0", entrega);
                var doc = _db.Ok(conteudo.GerarConteudoEnvio(entrega, Envio(estacao))).Model;
                Assert.Equal("102", doc.ListaItens[0].CST_N12);
                Assert.Null(doc.ListaItens[0].CSOSN_N12a);
                Assert.Equal(Cnpj, doc.CNPJ_X04);
                Assert.Equal("SP", doc.UF_X10);

                // A recipient without any document is refused.
                _db.Sql("INSERT INTO NFINFODEST (CODIGO, E04_XNOME) VALUES (@p0, 'Cliente 4552')", entrega);
                Assert.Contains(conteudo.GerarConteudoEnvio(entrega, Envio(estacao)).ErrorMessages, m => m.StartsWith("Tipo de documento do destinatário inválido"));

                // The series must be the station's; an unknown note is named.
                _db.Sql("UPDATE NFSERIE SET SERIE = 46 WHERE CODIGOESTACAO = @p0 AND MODELODOCUMENTOFISCAL = 65", estacao);
                // The failing-payment note is reused, and the series message still comes first in
                // ErrorMessage, so the series check precedes the payment check.
                Assert.StartsWith("Validação da série: A série 45 não é a série 46", conteudo.GerarConteudoEnvio(mal, Envio(estacao)).ErrorMessage);
                // A missing NFINFO key is echoed in the message.
                Assert.Equal("NFInfo não localizada -4550", conteudo.GerarConteudoEnvio(-4550, Envio(estacao)).ErrorMessage);
            }
        }

        /// <summary>
        /// For an NF-e, a missing recipient is refused before emission; with a recipient, the
        /// component's rejection is stored as a rejected NFE row.
        /// </summary>
        [Fact]
        public async Task NFe_exige_destinatario_e_guarda_a_nota_rejeitada_pelo_componente()
        {
            Configuracao();
            var (pedido, nfinfo) = NotaVenda(4561);
            // Model 55 and series 46 turn the same sale into an NF-e that matches the series row
            // written below.
            _db.Sql("UPDATE NFINFO SET B06_MOD = 55, B07_SERIE = 46 WHERE CODIGO = @p0", nfinfo);
            // NF-e component objects, with the same emitter CNPJ.
            var componente = new ParametroServicoComponenteNFe { NFe = new spdNFeX(), NFeDataSet = new spdNFeDataSetX(), CnpjConsumer = Cnpj };
            using (var fabrica = _db.Fabrica())
            using (var nfe = new NFeService(fabrica.Logger, fabrica.DbSettings))
            {
                // The NF-e envio sets no station, yet the number comes from this station's
                // model-55 series row.
                var estacao = Convert.ToInt16(_db.Sql("SELECT CODIGO FROM ESTACAO WHERE NOME = @p0", CALVONO.Common.Helper.NomeEstacao.ToLower()));
                _db.Sql("DELETE FROM NFSERIE WHERE CODIGOESTACAO = @p0 AND MODELODOCUMENTOFISCAL = 55", estacao);
                _db.Sql("INSERT INTO NFSERIE (CODIGOESTACAO, MODELODOCUMENTOFISCAL, SERIE, NUMERO) VALUES (@p0, 55, 46, 4560)", estacao);

                // The second argument is null, and the envio carries only the emission type.
                var semDestinatario = await nfe.EmitirAsync(componente, null, new EnvioParametroNFe { TipoEmissao = TiposEmissaoNF.Normal }, nfinfo);
                Assert.False(semDestinatario.Success);
                Assert.Contains("NF-e necessita de destinatário.", semDestinatario.ErrorMessages);

                // Recipient identified by CNPJ with E16A_INDIEDEST 9; the stored note later shows
                // this document and the CNPJ type.
                _db.Sql("INSERT INTO NFINFODEST (CODIGO, E02_CNPJ, E04_XNOME, E16A_INDIEDEST) VALUES (@p0, '45450000000145', 'Empresa Cliente 4561', 9)", nfinfo);
                // The component reply arrives as a failed result whose message carries the
                // rejection code.
                var rejeitada = await nfe.EmitirAsync(componente, null, new EnvioParametroNFe { TipoEmissao = TiposEmissaoNF.Normal }, nfinfo);
                Assert.False(rejeitada.Success);
                Assert.StartsWith("Nota fiscal Rejeitada: 8880 - ", rejeitada.ErrorMessage);

                // The note is stored as rejected with the recipient's document; the request keeps the reply.
                var nota = nfe.Db.NFE.Single(r => r.CODNFINFO == nfinfo);
                Assert.Equal(pedido, nota.CODIGOPEDIDO);
                // The NF-e row reuses the NFC-e state values.
                Assert.Equal((short)SituacoesNFCe.Rejeitada, nota.CODIGOSITUACAO);
                Assert.Equal(4562, nota.NUMERO);                          // the first try drew 4561 before it was refused
                Assert.Equal("45450000000145", nota.NUMERODOCUMENTODESTINATARIO);
                Assert.Equal((short)TiposDocumentoDestinatario.Cnpj, nota.CODIGOTIPODOCUMENTO);
                Assert.Equal(65m, nota.VALOR);
                // The request row links to the stored NF-e through CODNFE, instead of CODNFCE.
                Assert.Equal(nota.CODIGO, Convert.ToInt64(_db.Sql("SELECT CODNFE FROM SOLICNFINFO WHERE CODNFINFO = @p0", nfinfo)));
            }
        }

        /// <summary>
        /// Recipient data for display fails when the order has a document but no address.
        /// </summary>
        [Fact]
        public void Destinatario_para_exibicao_sem_endereco_e_uma_falha()
        {
            Configuracao();
            // The order gets only a recipient document type and number; no address field is
            // filled.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, TIPODOCUMENTODESTINATARIO, NUMERODOCUMENTODESTINATARIO) VALUES (-1, CURRENT_TIMESTAMP, 1, '529.982.247-25')");
            using (var fabrica = _db.Fabrica())
            using (var nf = new NFService(fabrica.Logger, fabrica.DbSettings))
            {
                var semEndereco = nf.SelecionarDadosDestinatarioNfce00(pedido);
                Assert.False(semEndereco.Success);
                Assert.Equal("Sem identificação de endereço.", semEndereco.ErrorMessage);
            }
        }

        /// <summary>
        /// Pure calculation tests on CalculadoraImpostos, with no database access.
        /// </summary>
        [Fact]
        public void Icms_st_sem_fcp_proprio_e_desoneracao_por_dentro_com_reducao()
        {
            // CST 90 on 100.00 with ST (MVA 40%, 18%) and FCP-ST 2% but no own FCP: 2% of the ST base 140.00.
            var st = CalculadoraImpostos.CalcularIcms(new InfoIcms { SituacaoTributaria_N12 = "90", AliquotaIcms_N16 = 18m, ModalidadeBaseCalculoIcmsST_N18 = 4,
                PercentualMVAST_N19 = 40m, AliquotaIcmsST_N22 = 18m, PercentualFCPST_N23b = 2m }, 100m, "", 0);
            // Base 100 x 1.40 = 140. ST tax 140 x 18% = 25.20, minus the own 100 x 18% = 18.00,
            // gives 7.20. FCP-ST is 140 x 2% = 2.80.
            Assert.Equal((140m, 7.2m, 2.8m), (st.N21_vBCST, st.N23_vICMSST, st.N23d_vFCPST));

            // CST 70 relieved inside the price with a 40% base reduction: 100 x 18% x 40% / (1 - 18%).
            var deson = CalculadoraImpostos.CalcularIcms(new InfoIcms { SituacaoTributaria_N12 = "70", AliquotaIcms_N16 = 18m, PercentualReducaoBCIcms_N14 = 40m,
                PercentualIcmsDeson_N28a = 18m, MotivoIcmsDeson_N28 = 9 }, 100m, ConstantesICMSDeson.BasePorDentro, 0);
            // 100 x 0.18 x 0.40 = 7.20, and 7.20 / 0.82 = 8.7805, kept at two places as 8.78.
            Assert.Equal(8.78m, deson.N28a_vICMSDeson);
        }

        /// <summary>
        /// Paging of notes to consolidate: each page starts after UltimoCodigo, and pages are read
        /// in key order.
        /// </summary>
        [Fact]
        public void Notas_a_consolidar_seguem_do_ultimo_codigo_recebido()
        {
            // Three NFCE rows share one emission time; their keys are kept in insertion order for
            // the final comparison.
            var codigos = Enumerable.Range(0, 3).Select(_ => (long)_db.Inserir("INSERT INTO NFCE (PEDIDO, CODIGONUMERICOALEATORIO, SERIE, NUMERO, CODIGOESTACAO, DATAHORAEMISSAO) VALUES (0, 0, 0, 0, 1, '2041-01-01 10:00')")).ToList();
            using (var fabrica = _db.Fabrica())
            {
                // The NFC-e service is created through the factory with a null argument.
                var servico = fabrica.CriarNFCeService(null);
                // A page size of 2 splits the three rows into pages of two and one.
                // EmissaoPartirDe equals the rows' emission date.
                var opcoes = new PesquisaConsolidacaoOpcoes { Quantidade = 2, EmissaoPartirDe = new DateTime(2041, 1, 1) };
                var primeira = _db.Ok(servico.PesquisarNotasConsolidar(opcoes)).Model.Select(n => n.Codigo).ToList();
                // The next page starts after the last key of the first.
                opcoes.UltimoCodigo = primeira.Last();
                // The two pages joined must equal the three keys exactly, with none repeated or
                // skipped, and in ascending order.
                Assert.Equal(codigos, primeira.Concat(_db.Ok(servico.PesquisarNotasConsolidar(opcoes)).Model.Select(n => n.Codigo)));
            }
        }
    }
}
