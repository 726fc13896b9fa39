/*
 * Tests order totals, delivery fees, tips, split payments, closing, reopening and search against
 * the database the fixture provides. Each test creates its own user, products, items and orders,
 * mostly by inserting rows directly, then drives the sale hub or order service and reads PEDIDOS
 * columns back with raw SQL. The numbers 3501 to 3512 in names, table numbers and user logins keep
 * each test's rows apart from rows left by other tests. Tests that change global configuration
 * restore it in finally and force the cached configuration to reload, so later tests see the
 * defaults again.
 */
using System;
using System.Linq;
using CALVONO.Common;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Resumos;
using Consumer.Services.V20;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Order values (delivery fee, discount, service, tip, totals), split payments, closing, reopening and search.</summary>
    [Collection(ServicosCollection.Name)]
    public class PedidosPagamentosTests
    {
        /// <summary>
        /// Injected by xUnit for the collection this class belongs to, so its database is not
        /// private to this class.
        /// </summary>
        private readonly ServicosFixture _db;

        public PedidosPagamentosTests(ServicosFixture db)
        {
            _db = db;
            // xUnit builds a new instance for every Fact, so IniciarComoPdv runs before each test.
            _db.IniciarComoPdv();
        }

        /// <summary>A product with one detail; returns the detail code.</summary>
        private int Produto(string nome, decimal preco, string isentoServico = "N")
        {
            // Inserir returns the generated code, which the next insert uses as the product key.
            // ISENTOTAXASERVICO defaults to "N"; passing "S" keeps the product out of the service
            // charge base.
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, ISENTOTAXASERVICO, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL) VALUES (@p0, @p1, @p2, 0, 0, 0)", nome, preco, isentoServico);
            // The returned value is the detail code, not the product code, so tests that need the
            // product look it up through PRODUTODETALHE.
            return _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, DATAINSERT) VALUES (@p0, @p1, CURRENT_TIMESTAMP)", produto, preco);
        }

        /// <summary>
        /// Rows are written straight to ITENSPEDIDO, so the totals on PEDIDOS stay stale until a
        /// recalculating call runs. CODIGOPRODUTO is looked up from the detail row, and VALORITEM
        /// and VALORTOTAL both get qtd × unitario, for example 2 × 25 = 50.
        /// </summary>
        private int Item(int codPedido, int codDetalhe, decimal qtd, decimal unitario) =>
            _db.Inserir("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, CODIGOPRODUTODETALHE, CODIGOPRODUTO, QUANTIDADE, VALORUNITARIO, DATAHORACADASTRO, " +
                "CODIGOITEMPEDIDOTIPO, IMPRESSO, NOMEPRODUTO, VALORITEM, VALORTOTAL) VALUES (@p0, @p1, (SELECT CODIGOPRODUTO FROM PRODUTODETALHE WHERE CODIGO = @p1), @p2, @p3, " +
                "CURRENT_TIMESTAMP, 1, 'N', 'Item', @p4, @p4)", codPedido, codDetalhe, qtd, unitario, qtd * unitario);

        /// <summary>Runs one call on the order service with its own unit, as each POS operation does.</summary>
        private T NoPedido<T>(Func<IPedidoService, T> chamada) where T : IExecutionResponse
        {
            // The factory is created per call and the result goes through _db.Ok before the
            // factory is disposed. Calls that must succeed are wrapped in Ok; where a failure is
            // expected, tests read Success directly.
            using (var fabrica = _db.Fabrica()) return _db.Ok(chamada(fabrica.CriarPedidoService(null)));
        }

        /// <summary>
        /// The column name is interpolated, so only constant column names from these tests are
        /// passed. NULL columns come back as DBNull.Value, which the asserts compare against.
        /// </summary>
        private object Campo(int codPedido, string coluna) => _db.Sql($"SELECT {coluna} FROM PEDIDOS WHERE CODIGO = @p0", codPedido);
        /// <summary>
        /// Convert.ToDecimal throws on DBNull.Value, so columns that may be NULL are read with
        /// Campo instead.
        /// </summary>
        private decimal Valor(int codPedido, string coluna) => Convert.ToDecimal(Campo(codPedido, coluna));

        /// <summary>
        /// Returns the new order code from Model. QtdPessoas is fixed at 2, which the payment
        /// summary later reports. numero is the table number and stays null for delivery and
        /// counter orders.
        /// </summary>
        private int Pedido(ServiceFactory fabrica, PedidosTipo tipo, int codUsuario, int? numero = null, int? cliente = null) =>
            _db.Ok(fabrica.CriarVendaHubService().Criar(new NovoPedidoParam
                { Tipo = tipo, NumeroMesaComanda = numero, CodigoUsuario = codUsuario, CodigoCliente = cliente, QtdPessoas = 2, Tag = "D", Origem = PedidoOrigens.Desktop })).Model;

        /// <summary>An order with items worth 50 and its totals stored.</summary>
        private int PedidoDe50(ServiceFactory fabrica, int numero, int codUsuario, int? cliente = null)
        {
            // The number is passed as the table number and also makes the product name unique.
            var codPedido = Pedido(fabrica, PedidosTipo.Mesa, codUsuario, numero, cliente);
            Item(codPedido, Produto($"Prato {numero}", 25m), 2m, 25m);
            // Needed because Item bypasses the service; without it VALORTOTAL would not read 50
            // before any fee, discount or payment.
            NoPedido(p => p.AtualizarValores(codPedido));
            return codPedido;
        }

        /// <summary>A payment as the POS registers it: in the user's open register, through the legacy payment writer.</summary>
        private int Pagar(int codPedido, int codCaixa, decimal valor, string forma) =>
            _db.Ok(_db.Criador().CriarPagamentoService().AdicionarPagamento(new PagamentoInfoModel
            {
                CodigoPedido = codPedido, CodigoCaixa = codCaixa, Valor = valor,
                CodigoFormaPagamento = _db.Inserir("INSERT INTO FORMASPAGAMENTO (DESCRICAO, ATIVO) VALUES (@p0, 1)", forma)
            })).Model;

        [Fact]
        public void Aplica_taxa_de_servico_e_desconto_e_totaliza()
        {
            var usuario = _db.Usuario("pedB3501");
            using (var fabrica = _db.Fabrica())
            {
                var codPedido = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3501);
                Item(codPedido, Produto("Prato 3501", 40m), 2m, 40m);
                Item(codPedido, Produto("Bebida 3501", 10m, "S"), 1m, 10m); // exempt from the service charge
                // This call also recalculates from the directly inserted items: VALORTOTALITENS
                // reads 90 afterwards without a separate AtualizarValores.
                _db.Ok(fabrica.CriarVendaHubService().AtualizarTaxaDesconto(codPedido, new AtualizacaoTaxaDescontoParam
                    { TaxaServico = new PercentualValor { Percentual = 10m }, Desconto = new PercentualValor { Percentual = 5m } }));

                Assert.Equal(90m, Valor(codPedido, "VALORTOTALITENS"));
                Assert.Equal(8m, Valor(codPedido, "TOTALSERVICO"));     // 10% of 80
                Assert.Equal(4.5m, Valor(codPedido, "TOTALDESCONTO"));  // 5% of 90
                // Traced: items 80 + 10 = 90, plus service 8, minus discount 4.5, gives 93.5. The
                // service base leaves out the exempt drink, but the discount base includes it.
                Assert.Equal(93.5m, Valor(codPedido, "VALORTOTAL"));
                var resumo = _db.Ok(fabrica.CriarVendaHubService().ResumirPagamento(codPedido)).Model;
                // No payment exists yet, so the remaining amount equals the whole total.
                Assert.Equal(93.5m, resumo.ValorRestantePagar);
            }
        }

        [Fact]
        public void Com_senha_ligada_os_pedidos_recebem_1_e_2_e_a_conta_mostra_a_senha()
        {
            var usuario = _db.Usuario("pedB3511");
            // NUMEROATUAL is reset to NULL so the first order is expected to get 1.
            _db.Sql("UPDATE PEDIDOSENHA SET UTILIZAR = 'S', MODULOS = 'MB', NUMEROATUAL = NULL");
            // The order configuration is cached; passing true forces a reload so the changed
            // PEDIDOSENHA row takes effect.
            ConfiguracaoFlyweight.GetPedidoConfig(true);
            try
            {
                using (var fabrica = _db.Fabrica())
                {
                    var primeiro = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3511);
                    var segundo = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3512);
                    Assert.Equal(1, Convert.ToInt32(Campo(primeiro, "SENHA")));
                    Assert.Equal(2, Convert.ToInt32(Campo(segundo, "SENHA")));
                    // The counter order gets 3, so table and counter orders are expected to share
                    // one sequence.
                    Assert.Equal(3, Convert.ToInt32(Campo(Pedido(fabrica, PedidosTipo.Balcao, usuario), "SENHA"))); // "B": counter
                    var conta = _db.Ok(fabrica.CriarResumoCupomService(null).CriarResumoConta(segundo, new ResumoContaParam())).Model.Pedido;
                    Assert.Equal(("2", "2"), (conta.Senha, conta.SenhaOuNumero)); // not the table number 3512
                }
            }
            finally
            {
                // The finally turns the feature off and reloads the cache, so other tests do not
                // receive passwords even when an assert fails.
                _db.Sql("UPDATE PEDIDOSENHA SET UTILIZAR = 'N'");
                ConfiguracaoFlyweight.GetPedidoConfig(true);
            }
        }

        [Fact]
        public void Desconto_em_valor_soma_e_subtrai_e_recalculo_mantem_valor_fixo()
        {
            var usuario = _db.Usuario("pedB3502");
            using (var fabrica = _db.Fabrica())
            {
                var codPedido = PedidoDe50(fabrica, 3502, usuario);
                _db.Ok(fabrica.CriarVendaHubService().AtualizarTaxaDesconto(codPedido, new AtualizacaoTaxaDescontoParam
                    { TaxaServico = new PercentualValor { Valor = 3m }, Desconto = new PercentualValor { Valor = 5m } }));
                // Traced: 50 in items + 3 service − 5 discount = 48.
                Assert.Equal(48m, Valor(codPedido, "VALORTOTAL")); // fixed amounts survive the recalculation
                // A fixed amount stores no percentage, so the column stays NULL.
                Assert.Equal(DBNull.Value, Campo(codPedido, "PERCENTUALDESCONTO"));

                // Soma adds to the stored amount: 5 + 2 = 7.
                NoPedido(p => p.ModificarDesconto(codPedido, new ModificacaoDescontoParam { Opcao = OpcoesDesconto.Soma, Valor = 2m }));
                Assert.Equal(7m, Valor(codPedido, "TOTALDESCONTO"));
                // Remover subtracts: 7 − 9 = −2, which is below zero.
                NoPedido(p => p.ModificarDesconto(codPedido, new ModificacaoDescontoParam { Opcao = OpcoesDesconto.Remover, Valor = 9m }));
                Assert.Equal(DBNull.Value, Campo(codPedido, "TOTALDESCONTO")); // below zero clears it

                // With a percentage the amount is rederived from the items.
                NoPedido(p => p.AplicarDesconto(codPedido, new PercentualValor { Percentual = 10m, Valor = 1m }));
                // The expected values fit a stored amount of 1 plus 9 = 10, with the percentage
                // then derived as 10 of the 50 in items, which is 20.
                NoPedido(p => p.ModificarDesconto(codPedido, new ModificacaoDescontoParam { Opcao = OpcoesDesconto.Soma, Valor = 9m }));
                Assert.Equal(10m, Valor(codPedido, "TOTALDESCONTO"));
                Assert.Equal(20m, Valor(codPedido, "PERCENTUALDESCONTO"));
            }
        }

        [Fact]
        public void Taxa_de_entrega_pela_tabela_e_por_valor_entra_no_total()
        {
            var usuario = _db.Usuario("pedB3503");
            // A fee table row worth 6.5; its generated code is what ModificarTaxaEntrega receives.
            var taxa = _db.Inserir("INSERT INTO TAXAENTREGA (DESCRICAO, VALOR, DATAINSERT) VALUES ('Bairro 3503', 6.5, CURRENT_TIMESTAMP)");
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                // A delivery order has no table number, so numero is left null.
                var codPedido = Pedido(fabrica, PedidosTipo.Delivery, usuario);
                Item(codPedido, Produto("Pizza 3503", 30m), 1m, 30m);

                _db.Ok(hub.ModificarTaxaEntrega(codPedido, taxa));
                Assert.Equal(6.5m, Valor(codPedido, "VALORENTREGA"));
                // Traced: 30 pizza + 6.5 fee = 36.5.
                Assert.Equal(36.5m, Valor(codPedido, "VALORTOTAL"));
                // Choosing a fee from the table also links it on the DELIVERY row of the order.
                Assert.Equal(taxa, Convert.ToInt32(_db.Sql("SELECT CODIGOTAXAENTREGA FROM DELIVERY WHERE CODIGOPEDIDO = @p0", codPedido)));

                // Only the amount changes: 30 + 9.9 = 39.9.
                _db.Ok(hub.AlterarSomenteValorTaxaEntrega(codPedido, 9.9));
                Assert.Equal(39.9m, Valor(codPedido, "VALORTOTAL"));

                Assert.False(hub.ModificarTaxaEntrega(codPedido, -3503).Success); // unknown fee: nothing changes
                Assert.Equal(9.9m, Valor(codPedido, "VALORENTREGA"));

                // Passing null clears the fee. VALORENTREGA is read with Valor, so it is expected
                // to be 0 rather than NULL, while the DELIVERY link becomes NULL.
                _db.Ok(hub.ModificarTaxaEntrega(codPedido, null));
                Assert.Equal(0m, Valor(codPedido, "VALORENTREGA"));
                Assert.Equal(DBNull.Value, _db.Sql("SELECT CODIGOTAXAENTREGA FROM DELIVERY WHERE CODIGOPEDIDO = @p0", codPedido));
                Assert.Equal(30m, Valor(codPedido, "VALORTOTAL"));
            }
        }

        [Fact]
        public void Gorjeta_divide_o_servico_entre_normal_e_excedente()
        {
            var usuario = _db.Usuario("pedB3504");
            // The tip configuration takes product codes, so each detail code returned by Produto
            // is mapped back to its product.
            var normal = Convert.ToInt32(_db.Sql("SELECT CODIGOPRODUTO FROM PRODUTODETALHE WHERE CODIGO = @p0", Produto("Gorjeta 3504", 0m)));
            var excedente = Convert.ToInt32(_db.Sql("SELECT CODIGOPRODUTO FROM PRODUTODETALHE WHERE CODIGO = @p0", Produto("Excedente 3504", 0m)));
            try
            {
                // Tips are split at LIMITEPERCENTUALGORJETA = 10 percent of the items; the excess
                // goes to the second product.
                _db.Sql("UPDATE CONFIGNFCE SET HABILITAITEMGORJETA = 1, PRODUTOGORJETA = @p0, PRODUTOGORJETAEXCEDENTE = @p1, LIMITEPERCENTUALGORJETA = 10", normal, excedente);
                // Reloads the cached tip configuration so this change takes effect; the finally
                // reloads it again after restoring the row.
                ConfiguracaoFlyweight.GetGorjetaConfig(true);
                using (var fabrica = _db.Fabrica())
                {
                    var hub = fabrica.CriarVendaHubService();
                    var codPedido = PedidoDe50(fabrica, 3504, usuario);
                    _db.Ok(hub.AtualizarTaxaDesconto(codPedido, new AtualizacaoTaxaDescontoParam
                        { TaxaServico = new PercentualValor { Percentual = 15m }, Desconto = new PercentualValor() }));
                    Assert.Equal(7.5m, Valor(codPedido, "TOTALSERVICO"));

                    _db.Ok(hub.AtualizarGorjeta(codPedido, new RecalculoGorjetaParam { CodigoUsuario = usuario }));
                    _db.Ok(hub.AtualizarGorjeta(codPedido, new RecalculoGorjetaParam { CodigoUsuario = usuario })); // rebuilt, not doubled
                    // {0} takes the aggregate. Type 8 and the DATADELETE filter count only live
                    // tip items, so rows removed by the second rebuild are not summed.
                    const string gorjeta = "SELECT {0} FROM ITENSPEDIDO I JOIN PRODUTODETALHE D ON D.CODIGO = I.CODIGOPRODUTODETALHE " +
                        "WHERE I.CODIGOPEDIDO = @p0 AND I.CODIGOITEMPEDIDOTIPO = 8 AND I.DATADELETE IS NULL AND D.CODIGOPRODUTO = @p1";
                    Assert.Equal(5m, Convert.ToDecimal(_db.Sql(string.Format(gorjeta, "SUM(I.VALORTOTAL)"), codPedido, normal)));     // 10% of 50
                    Assert.Equal(2.5m, Convert.ToDecimal(_db.Sql(string.Format(gorjeta, "SUM(I.VALORTOTAL)"), codPedido, excedente))); // the rest of 7.50
                    // A count of 1 after two AtualizarGorjeta calls shows the normal tip item was
                    // replaced, not added twice.
                    Assert.Equal(1, Convert.ToInt32(_db.Sql(string.Format(gorjeta, "COUNT(*)"), codPedido, normal)));
                    Assert.Equal("Revisar item gorjeta", _db.Sql("SELECT FIRST 1 DESCRICAO FROM LOGGERAL WHERE CODIGOORIGEM = @p0", codPedido));
                }
            }
            finally
            {
                _db.Sql("UPDATE CONFIGNFCE SET HABILITAITEMGORJETA = 0, PRODUTOGORJETA = NULL, PRODUTOGORJETAEXCEDENTE = NULL");
                ConfiguracaoFlyweight.GetGorjetaConfig(true);
            }
        }

        [Fact]
        public void Paga_em_partes_finaliza_reabre_e_estorna_um_pagamento()
        {
            var usuario = _db.Usuario("pedB3505");
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                // Payments need a register opened for the user; its code is reused in the
                // CAIXAOPERACAO checks below.
                var caixa = _db.AbrirCaixa(fabrica, usuario);
                var codPedido = PedidoDe50(fabrica, 3505, usuario);

                // Asking to take 60 on a 50 order fails, and Model carries the 50 still open.
                var excesso = hub.PermitirPagamento(codPedido, 60m);
                Assert.False(excesso.Success);
                Assert.Equal(50m, excesso.Model);
                Pagar(codPedido, caixa, 30m, "Dinheiro 3505");
                // The payment code is kept so this payment can be removed later.
                var cartao = Pagar(codPedido, caixa, 20m, "Cartao 3505");
                Assert.Equal(50m, _db.Ok(hub.CalcularTotalPago(codPedido)).Model);
                var resumo = hub.ResumirPagamento(codPedido);
                Assert.False(resumo.Success); // already fully paid, the summary still comes back
                Assert.Equal(0m, resumo.Model.ValorRestantePagar);
                // The 2 comes from QtdPessoas set in Pedido.
                Assert.Equal(2, resumo.Model.QuantidadePessoas);

                _db.Ok(hub.Finalizar(codPedido, new FinalizacaoVendaParam { CodigoUsuario = usuario, FinalizacaoPedido = new FinalizacaoPedidoParam() }));
                Assert.NotEqual(DBNull.Value, Campo(codPedido, "DATAFECHAMENTO"));
                // A closed order keeps its values.
                Assert.False(hub.AtualizarTaxaDesconto(codPedido, new AtualizacaoTaxaDescontoParam
                    { TaxaServico = new PercentualValor { Percentual = 10m }, Desconto = new PercentualValor() }).Success);
                Assert.Equal(50m, Valor(codPedido, "VALORTOTAL"));

                // Reopening clears DATAFECHAMENTO and writes a log entry; ORDER BY CODIGO DESC
                // picks the newest entry for this order.
                _db.Ok(hub.Reabrir(codPedido, new ReabrirVendaParam { CodigoUsuario = usuario }));
                Assert.Equal(DBNull.Value, Campo(codPedido, "DATAFECHAMENTO"));
                Assert.Equal("Reabertura", _db.Sql("SELECT FIRST 1 DESCRICAO FROM LOGGERAL WHERE CODIGOORIGEM = @p0 ORDER BY CODIGO DESC", codPedido));

                // Removing a payment marks it with DATADELETE rather than deleting the row, and
                // posts a 20 exit to the register.
                _db.Ok(hub.ExcluirPagamento(cartao, new ExclusaoPagamentoParam(usuario, null)));
                Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATADELETE FROM PAGAMENTOS WHERE CODIGO = @p0", cartao));
                Assert.Equal(20m, Convert.ToDecimal(_db.Sql("SELECT SUM(VALORSAIDA) FROM CAIXAOPERACAO WHERE CODIGOCAIXA = @p0", caixa)));
                Assert.Equal(30m, _db.Ok(hub.CalcularTotalPago(codPedido)).Model);
                // After removal 50 − 30 = 20 is open again, so a 20 payment is allowed and
                // returned.
                Assert.Equal(20m, _db.Ok(hub.PermitirPagamento(codPedido, 20m)).Model);
            }
        }

        [Fact]
        public void Nao_finaliza_com_saldo_e_nao_reabre_aberto_nem_com_caixa_fechado()
        {
            var usuario = _db.Usuario("pedB3506");
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var caixa = _db.AbrirCaixa(fabrica, usuario);
                var codPedido = PedidoDe50(fabrica, 3506, usuario);
                Pagar(codPedido, caixa, 30m, "Dinheiro 3506");
                var finalizacao = new FinalizacaoVendaParam { CodigoUsuario = usuario, FinalizacaoPedido = new FinalizacaoPedidoParam() };

                // The failure message is expected to show both the paid and the owed amounts
                // formatted with two decimals.
                var falta = hub.Finalizar(codPedido, finalizacao); // 30 paid of 50
                Assert.False(falta.Success);
                Assert.Contains(falta.ErrorMessages, m => m.Contains("30.00") && m.Contains("50.00"));
                Assert.Equal(DBNull.Value, Campo(codPedido, "DATAFECHAMENTO"));
                // Reopening an order that was never closed fails.
                Assert.False(hub.Reabrir(codPedido, new ReabrirVendaParam { CodigoUsuario = usuario }).Success); // not closed

                Pagar(codPedido, caixa, 20m, "Pix 3506");
                _db.Ok(hub.Finalizar(codPedido, finalizacao));
                Assert.False(hub.Finalizar(codPedido, finalizacao).Success); // already closed
                // The register is closed with the 50 it received, which blocks reopening any order
                // paid into it.
                _db.Ok(fabrica.CriarCaixaService(null).Fechar(caixa, 50m));
                var reabertura = hub.Reabrir(codPedido, new ReabrirVendaParam { CodigoUsuario = usuario });
                Assert.False(reabertura.Success); // its payments went into a closed register
                Assert.Contains($"o caixa {caixa} foi fechado", reabertura.Message);
                // The failed reopening leaves the order closed.
                Assert.NotEqual(DBNull.Value, Campo(codPedido, "DATAFECHAMENTO"));
            }
        }

        [Fact]
        public void Pesquisa_por_situacao_e_historico_do_cliente()
        {
            var usuario = _db.Usuario("pedB3507");
            var cliente = _db.Cliente("Cliente 3507");
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var fechado1 = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3507, cliente);
                var fechado2 = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3508, cliente);
                var aberto = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3509, cliente);
                var excluido = Pedido(fabrica, PedidosTipo.Mesa, usuario, 3510, cliente);
                // These two orders have no items and are closed through the order service
                // directly, without the sale hub or any payment.
                NoPedido(p => p.Finalizar(fechado1, new FinalizacaoPedidoParam()));
                NoPedido(p => p.Finalizar(fechado2, new FinalizacaoPedidoParam()));
                // Marked deleted and closed by SQL, so this order is both closed and cancelled for
                // the search below.
                _db.Sql("UPDATE PEDIDOS SET DATADELETE = CURRENT_TIMESTAMP, DATAFECHAMENTO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", excluido);

                // Moving one closing back a day gives the history a fixed order: newest first, so
                // fechado2 comes before fechado1.
                _db.Sql("UPDATE PEDIDOS SET DATAFECHAMENTO = DATEADD(-1 DAY TO DATAFECHAMENTO) WHERE CODIGO = @p0", fechado1);
                // The local function returns DateTime? so both sequences have the same element
                // type as FechadoEm for Assert.Equal.
                DateTime? Fechamento(int cod) => (DateTime)Campo(cod, "DATAFECHAMENTO");
                Assert.Equal(new[] { Fechamento(fechado2), Fechamento(fechado1) }, _db.Ok(hub.ListarHistoricoPedidos(cliente, 5)).Model.Select(h => h.FechadoEm));
                // The second argument limits the history, so 1 returns only the latest closing.
                Assert.Equal(new[] { Fechamento(fechado2) }, _db.Ok(hub.ListarHistoricoPedidos(cliente, 1)).Model.Select(h => h.FechadoEm));

                // Intersect drops orders created by other tests and keeps the order of the search
                // result, so the expectations also check the order. The window covers one hour
                // before and after now.
                int[] Pesquisar(SituacoesPedidoParam situacao) => _db.Ok(hub.Pesquisar(new PesquisaPedidoParam
                    { Situacao = situacao, Tipo = PedidosTipo.Mesa, Periodo = new Intervalo<DateTime>(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)) }))
                    .Model.Select(p => p.Codigo).Intersect(new[] { fechado1, fechado2, aberto, excluido }).ToArray();
                // Fechado counts any order with a closing date, including the deleted one.
                Assert.Equal(new[] { fechado1, fechado2, excluido }, Pesquisar(SituacoesPedidoParam.Fechado));
                Assert.Equal(new[] { excluido }, Pesquisar(SituacoesPedidoParam.Cancelado));
                Assert.Equal(new[] { aberto }, Pesquisar(SituacoesPedidoParam.Finalizado));     // "to close": neither closed nor deleted
                Assert.Equal(new[] { fechado1, fechado2, aberto }, Pesquisar(SituacoesPedidoParam.Aberto)); // not deleted
            }
        }
    }
}
