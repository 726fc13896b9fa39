/*
 * Checks the finance services against the fixture's Firebird database and reads the outcome back
 * with raw SQL. Small helpers insert what the services need: payment methods, card operators, an
 * order worth 50 and fiscal items. Linha reads one row as an object array, so a whole row compares
 * at once, with DBNull for null columns. Some services come from the factory, others from
 * _db.Criador(), which the test comments call legacy, and several checks expect both to agree.
 * Each test suffixes names with its own number and filters on those names or on returned codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApiClient.Abstractions.CloudDrives;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using Consumer.Common.Backups;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Services.Assinatura;
using Consumer.Services.Financeiro;
using Consumer.Services.Geral;
using Consumer.Services.Rateio;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// Finance: the customer's tab (fiado) charged at closing, paid and reversed; payment methods with their card
    /// operators and acquirers; the spread of surcharge and discount over the items; the plan checks; the station and
    /// backup upkeep services.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class FinanceiroTests
    {
        private readonly ServicosFixture _db;

        public FinanceiroTests(ServicosFixture db)
        {
            _db = db;
            _db.IniciarComoPdv();
        }


        /// <summary>
        /// Inserts an active payment method and returns its code; fiscal goes into CODIGOFISCAL and
        /// defaults to 0.
        /// </summary>
        private int Forma(string descricao, int fiscal = 0) =>
            _db.Inserir("INSERT INTO FORMASPAGAMENTO (DESCRICAO, ATIVO, CODIGOFISCAL) VALUES (@p0, 1, @p1)", descricao, fiscal);

        /// <summary>
        /// Inserts a card operator with CODIGOFISCAL 0 and returns its code narrowed to short, the
        /// type the models here use for operator codes.
        /// </summary>
        private short Operadora(string nome) =>
            Convert.ToInt16(_db.Inserir("INSERT INTO OPERADORACARTAO (NOME, CODIGOFISCAL) VALUES (@p0, 0)", nome));

        /// <summary>
        /// The current tab balance kept on the customer row, which the services update with each
        /// current-account entry.
        /// </summary>
        private decimal Saldo(int cliente) => Convert.ToDecimal(_db.Sql("SELECT SALDOATUALCONTACORRENTE FROM CONTATOS WHERE CODIGO = @p0", cliente));

        private object[] Linha(string sql, params object[] valores)
        {
            using (var con = new FirebirdSql.Data.FirebirdClient.FbConnection(_db.ConnectionString))
            using (var cmd = con.CreateCommand())
            {
                con.Open();
                cmd.CommandText = sql;
                for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("@p" + i, valores[i]);
                using (var r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read(), sql);
                    var linha = new object[r.FieldCount];
                    // GetValues keeps provider types, so expected arrays must match them: decimals
                    // as 20m, integers as int, and nulls as DBNull.Value.
                    r.GetValues(linha);
                    return linha;
                }
            }
        }

        /// <summary>A table order with items worth 50, its totals stored.</summary>
        private int PedidoDe50(ServiceFactory fabrica, int numero, int usuario)
        {
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL) VALUES (@p0, 25, 0, 0, 0)", $"Prato {numero}");
            var detalhe = _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, DATAINSERT) VALUES (@p0, 25, CURRENT_TIMESTAMP)", produto);
            var pedido = _db.Ok(fabrica.CriarVendaHubService().Criar(new NovoPedidoParam
                { Tipo = PedidosTipo.Mesa, NumeroMesaComanda = numero, CodigoUsuario = usuario, QtdPessoas = 1, Tag = "D", Origem = PedidoOrigens.Desktop })).Model;
            // Quantity 2 at 25 gives VALORITEM and VALORTOTAL of 50; the row goes straight into
            // ITENSPEDIDO, without the hub.
            _db.Sql("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, CODIGOPRODUTODETALHE, CODIGOPRODUTO, QUANTIDADE, VALORUNITARIO, DATAHORACADASTRO, CODIGOITEMPEDIDOTIPO, IMPRESSO, NOMEPRODUTO, VALORITEM, VALORTOTAL) " +
                "VALUES (@p0, @p1, @p2, 2, 25, CURRENT_TIMESTAMP, 1, 'N', 'Prato', 50, 50)", pedido, detalhe, produto);
            // AtualizarValores stores the order totals from the inserted item; it runs on a
            // factory of its own, which is disposed at once.
            using (var f = _db.Fabrica()) _db.Ok(f.CriarPedidoService(null).AtualizarValores(pedido));
            return pedido;
        }

        [Fact]
        public void Fechamento_lanca_a_falta_no_fiado_e_reabertura_estorna_uma_so_vez()
        {
            var usuario = _db.Usuario("fin7001");
            var cliente = _db.Cliente("Cliente Fiado 7001");
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                // AbrirCaixa returns the register code that the payment below must name.
                var caixa = _db.AbrirCaixa(fabrica, usuario);
                var pedido = PedidoDe50(fabrica, 7001, usuario);
                // 30 of the 50 is paid in cash; the missing 20 goes on the customer's tab at
                // closing.
                _db.Ok(_db.Criador().CriarPagamentoService().AdicionarPagamento(new PagamentoInfoModel
                    { CodigoPedido = pedido, CodigoCaixa = caixa, Valor = 30m, CodigoFormaPagamento = Forma("Dinheiro 7001") }));

                _db.Ok(hub.Finalizar(pedido, new FinalizacaoVendaParam { CodigoUsuario = usuario, FinalizacaoPedido = new FinalizacaoPedidoParam(),
                    Fiado = new LancamentoParam { CodigoCliente = cliente, ValorFaltante = 20m, CodigoUsuario = usuario } }));

                var lanc = Linha("SELECT CODIGOCLIENTE, SALDOINICIAL, CREDITO, DEBITO, SALDOFINAL, OBSERVACAO FROM CONTACORRENTE WHERE CODIGOPEDIDO = @p0", pedido);
                // The charge row: balance 0 before, CREDITO 20, no DEBITO, balance 20 after, and
                // an observation with the order code and the amount formatted as n2 in the current
                // culture.
                Assert.Equal(new object[] { cliente, 0m, 20m, DBNull.Value, 20m, $"Fiado - pedido nº {pedido} no valor de R$ {20m:n2}" }, lanc);
                Assert.Equal(20m, Saldo(cliente));
                // The order records which customer's tab took the missing amount.
                Assert.Equal(cliente, Convert.ToInt32(_db.Sql("SELECT CODIGOCONTATOFIADO FROM PEDIDOS WHERE CODIGO = @p0", pedido)));
                // The hub's total paid counts the tab as well: 30 cash + 20 fiado = 50.
                Assert.Equal(50m, _db.Ok(hub.CalcularTotalPago(pedido)).Model);
                Assert.Equal(50m, _db.Criador().CriarPedidoService().CalcularTotalPago(pedido)); // legacy sum: payments + tab of the order

                // Reopening the order reverses the tab charge with a DEBITO row.
                _db.Ok(hub.Reabrir(pedido, new ReabrirVendaParam { CodigoUsuario = usuario }));
                var estorno = Linha("SELECT SALDOINICIAL, CREDITO, DEBITO, SALDOFINAL, CODIGOCONTAESTORNADA FROM CONTACORRENTE WHERE CODIGOPEDIDO = @p0 AND DEBITO IS NOT NULL", pedido);
                // The reversal row: balance 20 before, DEBITO −20, balance 0 after, and
                // CODIGOCONTAESTORNADA pointing at the charge row, found by its CREDITO.
                Assert.Equal(new object[] { 20m, DBNull.Value, -20m, 0m, _db.Sql("SELECT CODIGO FROM CONTACORRENTE WHERE CODIGOPEDIDO = @p0 AND CREDITO IS NOT NULL", pedido) }, estorno);
                Assert.Equal(0m, Saldo(cliente));
                // After the reversal, the order's tab entries sum to 0, and the legacy total paid
                // falls back to the 30 in cash.
                Assert.Equal(0m, _db.Ok(fabrica.CriarContaCorrenteService(null).SomarLancamentoPedido(pedido)).Model);
                Assert.Equal(30m, _db.Criador().CriarPedidoService().CalcularTotalPago(pedido));

                // A second reversal of the same charge adds nothing; an order without charge neither.
                _db.Ok(fabrica.CriarContaCorrenteService(null).EstornarPedido(pedido, new ReabrirVendaParam { CodigoUsuario = usuario }));
                _db.Ok(fabrica.CriarContaCorrenteService(null).EstornarPedido(-7001, new ReabrirVendaParam { CodigoUsuario = usuario }));
                // Two rows for the customer: the charge and its single reversal.
                Assert.Equal(2, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CONTACORRENTE WHERE CODIGOCLIENTE = @p0", cliente)));
            }
        }

        [Fact]
        public void Pagamento_do_fiado_com_cartao_a_prazo_extrato_e_estorno_que_remove_o_recebimento()
        {
            var usuario = _db.Usuario("fin7010");
            var cliente = _db.Cliente("Cliente Fiado 7010");
            // The limit of 200 is the base for Porcentagem in the tab list; the phone appears in
            // NomeInfo.
            _db.Sql("UPDATE CONTATOS SET LIMITECREDITOCONTACORRENTE = 200, FONEPRINCIPAL = '11 7010' WHERE CODIGO = @p0", cliente);
            var cartao = Forma("Credito 7010", 3);
            var operadora = Operadora("Bandeira 7010");
            // The link gives this method and operator 30 days and a 2.5 rate; both show up in the
            // payment made with that operator below.
            _db.Sql("INSERT INTO FORMAPAGAMENTOPRAZO (CODIGOFORMAPAGAMENTO, CODIGOOPERADORACARTAO, PRAZODIAS, PERCENTUALTAXA, DATAINSERT) VALUES (@p0, @p1, 30, 2.5, CURRENT_TIMESTAMP)", cartao, operadora);
            using (var fabrica = _db.Fabrica())
            {
                var cc = fabrica.CriarContaCorrenteService(null);
                var caixa = _db.AbrirCaixa(fabrica, usuario);

                // A manual charge (no payment row), then a card payment of part of it.
                var compra = _db.Ok(cc.LancarPagamentoFiado(new LancamentoFiadoParam { CodigoCliente = cliente, LancarValorNegativo = true, Valor = 150m, Observacao = "Compra <7010>", CodigoFormaPagamento = cartao, CodigoUsuario = usuario })).Model;
                Assert.Equal((150m, "Cliente Fiado 7010"), (compra.SaldoAtualCliente, compra.NomeCliente));
                Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PAGAMENTOS WHERE CODIGOCONTACORRENTE IN (SELECT CODIGO FROM CONTACORRENTE WHERE CODIGOCLIENTE = @p0)", cliente)));
                var fichado = _db.Ok(cc.ListarClientesComContaCorrente()).Model.Single(c => c.Codigo == cliente);
                // 150 of a 200 limit is 75 percent; Situacao is "D", and NomeInfo joins name and
                // phone with "</br>".
                Assert.Equal((75, "D", "Cliente Fiado 7010</br>11 7010"), (fichado.Porcentagem, fichado.Situacao, fichado.NomeInfo));

                // A payment of 40 through the card operator and the open register lowers the
                // balance from 150 to 110.
                var pago = _db.Ok(cc.LancarPagamentoFiado(new LancamentoFiadoParam { CodigoCliente = cliente, Valor = 40m, Observacao = "Pago 7010", CodigoFormaPagamento = cartao, OperadoraCartao = operadora, CodigoCaixa = caixa, CodigoUsuario = usuario })).Model;
                Assert.Equal((110m, 40m), (pago.SaldoAtualCliente, pago.Valor));
                Assert.Equal(110m, Saldo(cliente));
                // Payments are stored as a negative DEBITO, and the row keeps the code of the
                // PAGAMENTOS row it created.
                var codPagto = Convert.ToInt32(_db.Sql("SELECT CODIGOPAGAMENTO FROM CONTACORRENTE WHERE CODIGOCLIENTE = @p0 AND DEBITO = -40", cliente));
                var pagto = Linha("SELECT VALOR, CODIGOCAIXA, CODIGOCATEGORIACONTAS, PERCENTUALTAXA, OPERADORACARTAO, DATACREDITO, CODIGOPEDIDO FROM PAGAMENTOS WHERE CODIGO = @p0", codPagto);
                // The payment row holds 40 in the open register and category 2, with the link's
                // 2.5 rate and operator and no order. Its credit date is the next working day
                // after payment date plus the link's 30 days.
                Assert.Equal(new object[] { 40m, caixa, 2, 2.5m, operadora, Helper.NextWorkDay(pago.DataPagamento.Date.AddDays(30)), DBNull.Value }, pagto);

                // A one-day range returns both entries, the charge first: charges are positive and
                // payments negative.
                var extrato = _db.Ok(cc.ListarExtrato(new ExtratoParam { CodigoCliente = cliente, DataInicio = DateTime.Today, DataFim = DateTime.Today })).Model;
                Assert.Equal(new decimal?[] { 150m, -40m }, extrato.Select(e => e.Valor));
                // Info bolds the kind, breaks the line with "</br>" and HTML-escapes the
                // observation, so <7010> becomes &lt;7010&gt;.
                Assert.Equal(new[] { "<b>Fiado</b></br>Compra &lt;7010&gt;", "<b>Pagamento</b></br>Pago 7010" }, extrato.Select(e => e.Info));
                Assert.Equal(new[] { "fin7010", "fin7010" }, extrato.Select(e => e.Login));
                // With Limit 1, exactly one returned row is the −40 payment. A DataFim of
                // yesterday returns nothing, since both entries are from today.
                Assert.Single(_db.Ok(cc.ListarExtrato(new ExtratoParam { CodigoCliente = cliente, Limit = 1 })).Model, e => e.Valor == -40m);
                Assert.Empty(_db.Ok(cc.ListarExtrato(new ExtratoParam { CodigoCliente = cliente, DataFim = DateTime.Today.AddDays(-1) })).Model);

                // extrato[1] is the payment, because the listing puts the charge first.
                var codPagamentoCc = extrato[1].Codigo;
                var edicao = _db.Ok(cc.SelecionarLancamento(codPagamentoCc)).Model;
                // Selecting the payment entry for editing brings back its amount, method and
                // operator; selecting the charge brings back 150.
                Assert.Equal((40m, (int?)cartao, (short?)operadora), (edicao.Valor, edicao.CodigoFormaPagamento, edicao.OperadoraCartao));
                Assert.Equal(150m, _db.Ok(cc.SelecionarLancamento(extrato[0].Codigo)).Model.Valor);

                // Reversing the payment puts the debt back and undoes the receipt in the register.
                _db.Ok(cc.Estornar(codPagamentoCc, new EstornoParam { CodigoUsuario = usuario, Observacao = "errado", RemoverRecebimento = true }));
                var info = _db.Ok(cc.SelecionarParaEstorno(codPagamentoCc)).Model;
                // Afterwards the entry reads as already reversed, the balance is back to 150, and
                // the entry no longer points at a payment.
                Assert.Equal((true, 150m, (int?)null), (info.JaFoiEstornado, info.SaldoAtualCliente, info.CodigoPagamento));
                Assert.Equal(150m, Saldo(cliente));
                // RemoverRecebimento soft-deletes the payment row through DATADELETE and records a
                // 40 outflow of type 'E' among the register's operations.
                Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATADELETE FROM PAGAMENTOS WHERE CODIGO = @p0", codPagto));
                Assert.Equal(40m, Convert.ToDecimal(_db.Sql("SELECT VALORSAIDA FROM CAIXAOPERACAO WHERE CODIGOCAIXA = @p0 AND TIPO = 'E'", caixa)));
                // The newest row is the reversal: 110 before, CREDITO 40, 150 after, pointing at
                // the reversed payment entry.
                var linhaEstorno = Linha("SELECT SALDOINICIAL, CREDITO, DEBITO, SALDOFINAL, CODIGOCONTAESTORNADA FROM CONTACORRENTE WHERE CODIGOCLIENTE = @p0 ORDER BY CODIGO DESC ROWS 1", cliente);
                Assert.Equal(new object[] { 110m, 40m, DBNull.Value, 150m, codPagamentoCc }, linhaEstorno);
                Assert.Contains("<b>Estorno</b>", _db.Ok(cc.ListarExtrato(new ExtratoParam { CodigoCliente = cliente })).Model.Last().Info);

                // Unknown rows and rows that move no money cannot be reversed.
                Assert.False(cc.Estornar(-7010, new EstornoParam { CodigoUsuario = usuario }).Success || cc.SelecionarLancamento(-7010).Success);
                // A row with neither CREDITO nor DEBITO moves no money, so reversing it fails, and
                // the balance stays at 150.
                var vazio = _db.Inserir("INSERT INTO CONTACORRENTE (CODIGOCLIENTE, DATAHORA, SALDOINICIAL, SALDOFINAL) VALUES (@p0, CURRENT_TIMESTAMP, 150, 150)", cliente);
                Assert.False(cc.Estornar(vazio, new EstornoParam { CodigoUsuario = usuario }).Success);
                Assert.Equal(150m, Saldo(cliente));

                // Archived customers leave the tab list.
                _db.Sql("UPDATE CONTATOS SET ARQUIVARFIADO = 'S' WHERE CODIGO = @p0", cliente);
                Assert.DoesNotContain(_db.Ok(cc.ListarClientesComContaCorrente()).Model, c => c.Codigo == cliente);
            }
        }

        [Fact]
        public void Formas_de_pagamento_cadastro_vinculos_com_operadoras_listagens_e_exclusao()
        {
            var visa = Operadora("Visa 7020");
            var amex = Operadora("Amex 7020");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarFormaPagamentoService(null);
                // An acquirer row whose code becomes the method's CodigoCredenciadoraCartao, until
                // Alterar clears it with null.
                var credenciadora = Convert.ToInt16(_db.Inserir("INSERT INTO CREDENCIADORACARTAO (CNPJ, NOME) VALUES ('70200000000120', 'Adq 7020')"));
                // Inserir takes description, fiscal code and acquirer. Alterar then renames the
                // method, sets fiscal 5 and removes the acquirer.
                var forma = _db.Ok(servico.Inserir("Credito 7020", 3, credenciadora)).Model;
                _db.Ok(servico.Alterar(forma, "Credito loja 7020", 5, null));
                var dto = _db.Ok(servico.Selecionar(forma)).Model;
                Assert.Equal(("Credito loja 7020", 5, true, (short?)null), (dto.Descricao, dto.CodigoFiscal, dto.Ativo, dto.CodigoCredenciadoraCartao));
                // Each call on the unknown code must fail; || stops at the first success, which
                // would already make the assertion fail.
                Assert.False(servico.Selecionar(-7020).Success || servico.Alterar(-7020, "x", 1, null).Success || servico.Excluir(-7020).Success);

                // Links: both operators, then one unlinked and linked again with other terms (same row reused).
                _db.Ok(servico.SalvarVinculos(forma, new[]
                {
                    new FormaPagamentoPrazoItem { CodigoOperadoraCartao = visa, Vincular = true, PrazoDias = 30, Taxa = 3m },
                    new FormaPagamentoPrazoItem { CodigoOperadoraCartao = amex, Vincular = true, PrazoDias = 15, Taxa = 4m },
                }));
                // An item with Vincular false unlinks only the operator it names, so visa stays
                // linked.
                _db.Ok(servico.SalvarVinculos(forma, new[] { new FormaPagamentoPrazoItem { CodigoOperadoraCartao = amex, Vincular = false } }));
                Assert.Equal(new[] { (short)visa }, _db.Ok(fabrica.CriarFormaPagamentoService(null).ListarOperadoras(forma)).Model);
                // Relinking amex with new terms reuses its old row, so the method still has two
                // FORMAPAGAMENTOPRAZO rows, and they hold the newest terms.
                _db.Ok(servico.SalvarVinculos(forma, new[] { new FormaPagamentoPrazoItem { CodigoOperadoraCartao = amex, Vincular = true, PrazoDias = 2, Taxa = 1.5m } }));
                Assert.Equal(2, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM FORMAPAGAMENTOPRAZO WHERE CODIGOFORMAPAGAMENTO = @p0", forma)));
                var vinculos = _db.Ok(fabrica.CriarFormaPagamentoService(null).ListarVinculos(forma)).Model.OrderBy(v => v.CodigoOperadoraCartao).ToList();
                // Both sides are ordered by operator code so that the tuples line up; amex now has
                // 2 days and 1.5.
                Assert.Equal(new[] { (visa, 30, 3m), (amex, 2, 1.5m) }.OrderBy(v => v.Item1), vinculos.Select(v => ((short)v.CodigoOperadoraCartao, v.PrazoDias, v.Taxa)));
                // Operator names come ordered by name, Amex before Visa. The legacy ListarSelecao
                // gives the same order, with operator codes as keys.
                Assert.Equal(new[] { "Amex 7020", "Visa 7020" }, _db.Ok(servico.ListarOperadorasPorForma(forma)).Model.Select(o => o.Nome));
                Assert.Equal(new[] { "Amex 7020", "Visa 7020" }, _db.Ok(fabrica.CriarOperadoraCartaoService(null).ListarSelecao(forma)).Model.Select(o => o.Value));
                Assert.Equal(new[] { (int)amex, visa }, _db.Ok(_db.Criador().CriarOperadoraCartaoService().ListarSelecao(forma)).Model.Select(o => o.Key));

                // Listing: excluded codes, online methods, and the soft delete that also drops the links.
                var online = Forma("Pix online 7020");
                _db.Sql("UPDATE FORMASPAGAMENTO SET ONLINE = 1 WHERE CODIGO = @p0", online);
                Assert.Contains(online, _db.Ok(servico.RetornaCodigosPagamentosOnline()).Model);
                Assert.DoesNotContain(forma, _db.Ok(servico.RetornaCodigosPagamentosOnline()).Model);
                // Listar leaves out the codes passed in, so of the two methods only forma remains.
                Assert.Equal(new[] { forma }, _db.Ok(servico.Listar(new[] { online })).Model.Select(f => f.Codigo).Intersect(new[] { forma, online }));
                // Excluir is a soft delete: both methods leave Listar and the online codes, but
                // ListarTodas still returns them as inactive, and forma's links are gone.
                _db.Ok(servico.Excluir(online));
                _db.Ok(servico.Excluir(forma));
                Assert.Empty(_db.Ok(servico.Listar()).Model.Select(f => f.Codigo).Intersect(new[] { forma, online }));
                Assert.Equal(2, _db.Ok(servico.ListarTodas()).Model.Count(f => (f.Codigo == forma || f.Codigo == online) && !f.Ativo));
                Assert.DoesNotContain(online, _db.Ok(servico.RetornaCodigosPagamentosOnline()).Model);
                Assert.Empty(_db.Ok(servico.ListarVinculos(forma)).Model);

                // Key 1, one of the codes passed in, is absent from the fiscal payment means,
                // while key 3 remains with its description.
                var meios = _db.Ok(servico.ListarMeioPagamentoFiscal(new short[] { 1, 99 })).Model;
                Assert.DoesNotContain(meios, m => m.Key == 1);
                Assert.Contains(new KeyValuePair<int, string>(3, "Cartão de Crédito"), meios);
            }
        }

        [Fact]
        public void Operadoras_por_nome_cadastro_implicito_exclusao_e_credenciadora_pelo_cnpj()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarOperadoraCartaoService(null);
                // Inserir takes name and fiscal code and returns the operator code.
                var elo = _db.Ok(servico.Inserir("Elo 7030", 7)).Model;
                // The second argument is a code left out of the search: with 0 the name finds elo.
                Assert.Equal(elo, _db.Ok(servico.BuscarPorNome("Elo 7030", 0)).Model.Codigo);
                Assert.False(servico.BuscarPorNome("Elo 7030", elo).Success); // its own name is free for itself
                _db.Ok(servico.Alterar(elo, "Elo Mais 7030", 8));
                Assert.Equal(("Elo Mais 7030", 8), (_db.Ok(servico.Selecionar(elo)).Model.Nome, _db.Ok(servico.Selecionar(elo)).Model.CodigoFiscal));
                Assert.False(servico.Selecionar(-7030).Success || servico.Alterar(-7030, "x", 1).Success || servico.Excluir(-7030).Success);

                // The legacy lookup by name (trimmed, any case), and its creation of a missing operator.
                var legado = _db.Criador().CriarOperadoraCartaoService();
                // The name is trimmed and compared ignoring case, so "  elo mais 7030 " finds the
                // renamed operator.
                Assert.Equal((short)elo, _db.Ok(legado.RetornarCodigoOperadoraCartao("  elo mais 7030 ", false)).Model);
                Assert.False(legado.RetornarCodigoOperadoraCartao("Hiper 7030", false).Success);
                // With creation allowed, a missing name is inserted trimmed with CODIGOFISCAL 0,
                // and later lookups in any case return that same code.
                var hiper = _db.Ok(legado.RetornarCodigoOperadoraCartao(" Hiper 7030 ", true)).Model.Value;
                Assert.Equal(new object[] { "Hiper 7030", 0 }, Linha("SELECT NOME, CODIGOFISCAL FROM OPERADORACARTAO WHERE CODIGO = @p0", hiper));
                Assert.Equal(hiper, _db.Ok(legado.RetornarCodigoOperadoraCartao("HIPER 7030", true)).Model);
                // A blank name yields a null code, even when creation is allowed.
                Assert.Null(_db.Ok(legado.RetornarCodigoOperadoraCartao(" ", true)).Model);

                // Deleting renames it, frees the name and drops its links.
                var forma = Forma("Debito 7030", 4);
                // A link between a debit method and elo, so the delete can be seen dropping it.
                _db.Sql("INSERT INTO FORMAPAGAMENTOPRAZO (CODIGOFORMAPAGAMENTO, CODIGOOPERADORACARTAO, DATAINSERT) VALUES (@p0, @p1, CURRENT_TIMESTAMP)", forma, elo);
                _db.Ok(servico.Excluir(elo));
                // The deleted operator is renamed to its name followed by "-" and its code, which
                // frees the old name. It is then found neither under the new name nor among all
                // operators.
                Assert.Equal($"Elo Mais 7030-{elo}", _db.Sql("SELECT NOME FROM OPERADORACARTAO WHERE CODIGO = @p0", elo));
                Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATADELETE FROM FORMAPAGAMENTOPRAZO WHERE CODIGOOPERADORACARTAO = @p0", elo));
                Assert.Empty(_db.Ok(servico.ListarSelecao(forma)).Model);
                Assert.False(servico.BuscarPorNome($"Elo Mais 7030-{elo}", 0).Success);
                Assert.False(legado.RetornarCodigoOperadoraCartao($"Elo Mais 7030-{elo}", false).Success);
                Assert.DoesNotContain(_db.Ok(fabrica.CriarFormaPagamentoService(null).ListarTodasOperadoras()).Model, o => o.Codigo == elo);

                // The acquirer (as the iFood import finds it) by its CNPJ, with or without punctuation.
                var adq = Convert.ToInt16(_db.Inserir("INSERT INTO CREDENCIADORACARTAO (CNPJ, NOME) VALUES ('70300000000130', 'Adq 7030')"));
                var credenciadoras = new CredenciadoraCartaoService(null, _db.Criador().Db);
                // The punctuated CNPJ matches the unpunctuated one stored, while a different final
                // digit finds nothing.
                Assert.Equal(adq, _db.Ok(credenciadoras.RetornaCredenciadora("70.300.000/0001-30")).Model);
                Assert.False(credenciadoras.RetornaCredenciadora("70.300.000/0001-31").Success);
            }
        }

        /// <summary>An item of a fiscal product with its ICMS settings.</summary>
        private void ItemFiscal(int pedido, string nome, decimal valor)
        {
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL, UTILIZANFCE, NCM) VALUES (@p0, @p1, 0, 0, 0, 1, '21069090')", nome, valor);
            var detalhe = _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, DATAINSERT) VALUES (@p0, @p1, CURRENT_TIMESTAMP)", produto, valor);
            // Each item gets its own CONFIGICMS row, linked through CODIGOPRODUTO to the product
            // just inserted.
            _db.Sql("INSERT INTO CONFIGICMS (NOME, CFOP, ORIGEMMERCADORIA, SITUACAOTRIBUTARIA, ICMSDESONDIMINUIVALORNF, CODIGOPRODUTO) VALUES (@p0, 5102, 0, '102', 0, @p1)", nome, produto);
            _db.Sql("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, CODIGOPRODUTODETALHE, CODIGOPRODUTO, QUANTIDADE, VALORUNITARIO, DATAHORACADASTRO, CODIGOITEMPEDIDOTIPO, IMPRESSO, NOMEPRODUTO, VALORITEM, VALORTOTAL) " +
                "VALUES (@p0, @p1, @p2, 1, @p3, CURRENT_TIMESTAMP, 1, 'N', @p4, @p3, @p3)", pedido, detalhe, produto, valor, nome);
        }

        /// <summary>
        /// Returns one array per item of the order, in item code order: bruto, surcharge share,
        /// discount share and liquido from ITEMPEDIDOFISCAL. ROWS n TO n reads the n-th row,
        /// counting from 1.
        /// </summary>
        private decimal[][] Rateio(int pedido) =>
            Enumerable.Range(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido)))
                .Select(i => Linha("SELECT f.VALORBRUTO, f.VALORRATEIOACRESCIMO, f.VALORRATEIODESCONTO, f.VALORLIQUIDO FROM ITENSPEDIDO i JOIN ITEMPEDIDOFISCAL f ON f.CODIGO = i.CODIGO " +
                    "WHERE i.CODIGOPEDIDO = @p0 ORDER BY i.CODIGO ROWS @p1 TO @p1", pedido, i + 1).Select(Convert.ToDecimal).ToArray()).ToArray();

        [Fact]
        public void Calculo_fiscal_rateia_acrescimo_e_desconto_pelos_itens_com_resto_no_ultimo_e_valor_minimo()
        {
            // Items 10, 20 and 30; delivery 15 and discount 5 give a net surcharge of 10.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, VALORTOTALITENS, VALORENTREGA, VALORTROCO, TOTALDESCONTO, STATUSPEDIDO) VALUES (7040, CURRENT_TIMESTAMP, 60, 15, 0, 5, 0)");
            ItemFiscal(pedido, "Suco 7040", 10m);
            ItemFiscal(pedido, "Salada 7040", 20m);
            ItemFiscal(pedido, "Massa 7040", 30m);
            // Items 0.50 and 2.00 with a discount of 2.48: the small item keeps 0.01 and the rest moves on.
            var minimo = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, VALORTOTALITENS, VALORENTREGA, VALORTROCO, TOTALDESCONTO, STATUSPEDIDO) VALUES (7041, CURRENT_TIMESTAMP, 2.5, 0, 0, 2.48, 0)");
            ItemFiscal(minimo, "Bala 7041", 0.5m);
            ItemFiscal(minimo, "Doce 7041", 2m);

            var calculadora = _db.Criador().CriarCalculadoraFiscalService();
            // The net surcharge of 10 is spread over 60: 10×10/60 = 1.67 and 10×20/60 = 3.33 once
            // rounded. The last item takes the rest, 10 − 1.67 − 3.33 = 5.00.
            _db.Ok(calculadora.CalcularImpostos(pedido, ModelosDocumentoFiscal.NFCe));
            Assert.Equal(new[]
            {
                new[] { 10m, 1.67m, 0m, 11.67m },
                new[] { 20m, 3.33m, 0m, 23.33m },
                new[] { 30m, 5.00m, 0m, 35.00m },
            }, Rateio(pedido));
            // TOTALACRESCIMO holds the 15 of delivery, not the net 10 spread over the items.
            Assert.Equal(15m, Convert.ToDecimal(_db.Sql("SELECT TOTALACRESCIMO FROM PEDIDOS WHERE CODIGO = @p0", pedido)));

            _db.Ok(_db.Criador().CriarCalculadoraFiscalService().CalcularImpostos(minimo, ModelosDocumentoFiscal.NFCe));
            // A discount of 2.48 over 2.50 gives 2.48×0.5/2.5 = 0.496, which rounds to 0.50 and
            // would zero the first item, so its share stops at 0.49 and leaves the 0.01 minimum.
            // The last item takes 2.48 − 0.49 = 1.99, which leaves it 0.01 too.
            Assert.Equal(new[] { new[] { 0.5m, 0m, 0.49m, 0.01m }, new[] { 2m, 0m, 1.99m, 0.01m } }, Rateio(minimo));

            // The calculator alone: without a base it spreads over the sum of the items; surcharge and discount net out.
            var soma = _db.Ok(new CalculadoraRateio<string>(_db.Log, new CalculadoraRateioParam<string>
            {
                Itens = new List<ItemRateio<string>> { new ItemRateio<string> { Id = "a", ValorBruto = 1m }, new ItemRateio<string> { Id = "b", ValorBruto = 2m } },
                ValorAcrescimo = 1m, ValorDesconto = 2m, ValorMinimoItem = 0.01m
            }).Calcular()).Model;
            // Net discount 2 − 1 = 1 is spread over 1 + 2 = 3: 1×1/3 = 0.33 on a and the rest,
            // 0.67, on b. That leaves 0.67 and 1.33, with no surcharge share once the two amounts
            // net out.
            Assert.Equal(new[] { ("a", 0.33m, 0.67m), ("b", 0.67m, 1.33m) }, soma.Select(r => (r.Id, r.ValorRateioDesconto, r.ValorLiquido)));
            Assert.All(soma, r => Assert.Equal(0m, r.ValorRateioAcrescimo));
        }
        [Fact]
        public void Assinatura_so_libera_cada_recurso_aos_planos_que_o_incluem()
        {
            // The list includes null and 0. Each assertion keeps, in list order, the plans that
            // one check accepts.
            int?[] planos = { null, 0, 8, 9, 10, 14, 15, 16, 17 };
            Assert.Equal(new int?[] { 9, 10, 15, 16 }, planos.Where(AssinaturaValidacoes.PermiteEnviarPush));
            Assert.Equal(new int?[] { 16 }, planos.Where(AssinaturaValidacoes.PermiteUsarBotComGpt));
            Assert.Equal(new int?[] { 8, 9, 10, 14, 15 }, planos.Where(AssinaturaValidacoes.PermiteUsarBotSemGpt));
            Assert.Equal(new int?[] { null, 14 }, planos.Where(AssinaturaValidacoes.NaoTemMeldaniaOuBasico));
        }

        [Fact]
        public void Calendario_recusa_feriados_vesperas_de_feriado_e_fim_de_semana_e_horas_fora_da_faixa()
        {
            var calendario = new CalendarioService();
            // 2025: Good Friday 18/04, Tiradentes Monday 21/04.
            Assert.True(calendario.VerificarDataPropricia(new DateTime(2025, 6, 2), DayOfWeek.Monday, DayOfWeek.Thursday));
            Assert.False(calendario.VerificarDataPropricia(new DateTime(2025, 6, 4), DayOfWeek.Thursday, DayOfWeek.Friday)); // Wednesday
            Assert.False(calendario.VerificarDataPropricia(new DateTime(2025, 6, 6), DayOfWeek.Monday, DayOfWeek.Friday));  // Saturday next
            Assert.False(calendario.VerificarDataPropricia(new DateTime(2025, 4, 17), DayOfWeek.Monday, DayOfWeek.Friday)); // holiday next
            Assert.False(calendario.VerificarDataPropricia(new DateTime(2025, 4, 21), DayOfWeek.Monday, DayOfWeek.Friday)); // holiday
            // 10:59 passes with the range 9 to 10, so the whole end hour counts; 23:00 fails with
            // the range 22 to 2.
            Assert.True(calendario.VerificarHoraPropricia(new DateTime(2025, 6, 2, 10, 59, 0), 9, 10));
            Assert.False(calendario.VerificarHoraPropricia(new DateTime(2025, 6, 2, 23, 0, 0), 22, 2));
        }

        [Fact]
        public void Estacao_pelo_nome_e_manutencao_do_backup_sincronizacao_avisos_e_limpeza()
        {
            var estacoes = _db.Criador().CriarEstacaoService();
            // SelecionarOuCadastrar stores the name in lower case and finds it again in any case,
            // so the second call returns the same code and only one row exists.
            var caixa = _db.Ok(estacoes.SelecionarOuCadastrar("Caixa-7050")).Model;
            Assert.Equal("caixa-7050", caixa.NOME);
            Assert.Equal(caixa.CODIGO, _db.Ok(_db.Criador().CriarEstacaoService().SelecionarOuCadastrar("CAIXA-7050")).Model.CODIGO);
            Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ESTACAO WHERE NOME = 'caixa-7050'")));
            // For an unknown station, Selecionar returns null itself rather than a failed
            // response.
            Assert.Null(estacoes.Selecionar("Nenhuma-7050"));

            var manutencao = _db.Criador().CriarManutencaoBDService();
            var nuvem = new UploadServiceViewModel { ServiceName = "Nuvem 7050", FileType = TiposArquivoUpload.DbBackup };
            var arquivo = new UploadFileViewModel { FilePath = "/backup/7050.fbk" };
            // Two failed uploads raise the error count to 2, and no file is recorded as synced.
            _db.Ok(manutencao.AtualizarSituacaoUpload(nuvem, arquivo, new ExecutionResponse(false, "sem rede")));
            _db.Ok(manutencao.AtualizarSituacaoUpload(nuvem, arquivo, new ExecutionResponse(false, "sem rede")));
            Assert.Equal(new object[] { 2, DBNull.Value, "sem rede" }, Linha("SELECT NUMEROERROSPOSULTIMOSUCESSO, ULTIMOARQUIVOSINCRONIZADO, RESULTADOULTIMATENTATIVA FROM SINCRONIZACAOBACKUP WHERE SERVICO = 'Nuvem 7050'"));
            Assert.False(_db.Ok(manutencao.VerificarArquivoSincronizado(nuvem, arquivo.FilePath)).Model);
            // A success clears the error count to null and records the file and the result text;
            // afterwards only that path counts as synced.
            _db.Ok(manutencao.AtualizarSituacaoUpload(nuvem, arquivo, new ExecutionResponse(true, "enviado")));
            Assert.Equal(new object[] { DBNull.Value, "/backup/7050.fbk", "enviado" }, Linha("SELECT NUMEROERROSPOSULTIMOSUCESSO, ULTIMOARQUIVOSINCRONIZADO, RESULTADOULTIMATENTATIVA FROM SINCRONIZACAOBACKUP WHERE SERVICO = 'Nuvem 7050'"));
            Assert.True(_db.Ok(manutencao.VerificarArquivoSincronizado(nuvem, arquivo.FilePath)).Model);
            Assert.False(_db.Ok(manutencao.VerificarArquivoSincronizado(nuvem, "/backup/7049.fbk")).Model);

            // The last backup (a Monday) is synced to this service but not to another one.
            _db.Sql("UPDATE OR INSERT INTO SITUACAOBACKUP (CODIGO, ULTIMATENTATIVAEM, ULTIMOSUCESSOEM, NUMEROERROSPOSULTIMOSUCESSO, ULTIMOARQUIVOSUCESSO, RESULTADOULTIMATENTATIVA) " +
                "VALUES (1, @p0, '2025-06-02 03:00:00', 4, '/backup/7050.fbk', 'falhou') MATCHING (CODIGO)", DateTime.Now.AddDays(-8));
            // The last successful backup is that same file, and this service synced it above, so
            // the check passes.
            _db.Ok(manutencao.VerificarUltimoBackupSincronizado(nuvem));
            var pendente = manutencao.VerificarUltimoBackupSincronizado(new UploadServiceViewModel { ServiceName = "Outra 7050", FileType = TiposArquivoUpload.DbBackup });
            Assert.False(pendente.Success);
            // A service that never synced the file fails the check and gets the file back, named
            // after the backup's weekday in Portuguese, "segunda-feira" for Monday.
            Assert.Equal(("/backup/7050.fbk", "segunda-feira.fbk"), (pendente.Model.FilePath, pendente.Model.Name));

            // Four errors and eight days without a run raise both warnings; a recent clean run none.
            var aviso = manutencao.VerificarSucessoBackup();
            Assert.False(aviso.Success);
            Assert.True(aviso.Model.ErroExecucao && aviso.Model.DiasSemExecucao);
            // The warning messages name both the service and its last synced file.
            Assert.Contains(aviso.Model.Mensagens, m => m.Contains("Nuvem 7050") && m.Contains("/backup/7050.fbk"));
            _db.Sql("UPDATE SITUACAOBACKUP SET NUMEROERROSPOSULTIMOSUCESSO = 3, ULTIMATENTATIVAEM = CURRENT_TIMESTAMP");
            // With 3 errors and a run just now, the check returns no warning model, while 4 errors
            // and eight idle days raised both warnings.
            Assert.Null(_db.Ok(_db.Criador().CriarManutencaoBDService().VerificarSucessoBackup()).Model);

            // Cleanup keeps every backup of the newest day and the last one of each of the N days before it.
            var pasta = Path.Combine(Path.GetTempPath(), "fin7050-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            // Two backups each three days back, two days back and today, one hour apart, each with
            // its file in a fresh temporary folder.
            var hoje = DateTime.Today.AddHours(1);
            var dias = new[] { hoje.AddDays(-3), hoje.AddDays(-3).AddHours(2), hoje.AddDays(-2), hoje.AddDays(-2).AddHours(2), hoje, hoje.AddHours(1) };
            var codigos = dias.Select((d, i) =>
            {
                File.WriteAllText(Path.Combine(pasta, $"b{i}.fbk"), "x");
                return _db.Inserir("INSERT INTO HISTORICOBACKUP (ARQUIVO, DATAHORA, PASTA, STATUS) VALUES (@p0, @p1, @p2, 'BackupCompleted')", $"b{i}.fbk", d, pasta);
            }).ToArray();
            // With 1, both of today's backups stay, and so does b3, the later backup of the most
            // recent earlier day that has any; yesterday has none and is passed over. Every other
            // backup loses both its row and its file.
            _db.Ok(_db.Criador().CriarManutencaoBDService().ExcluirBackupsAntigos(1));
            var ficaram = codigos.Where(c => Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM HISTORICOBACKUP WHERE CODIGO = @p0", c)) == 1);
            Assert.Equal(new[] { codigos[3], codigos[4], codigos[5] }, ficaram);
            Assert.Equal(new[] { "b3.fbk", "b4.fbk", "b5.fbk" }, Directory.GetFiles(pasta).Select(Path.GetFileName).OrderBy(n => n));
            Directory.Delete(pasta, true);
        }
    }
}
