/*
 * Seeds the collection's shared database through ConsumerContext, the Semente helpers and raw SQL
 * sent with _db.Sql, then checks what the report query classes and the DbClient classes read back.
 * Every test puts its rows on its own day or under its own contacts, so period and per-contact
 * queries over the shared database see only that test's rows. Keys such as CODIGO are read after
 * SaveChanges, which is when the context fills them. They are then passed to raw inserts or to the
 * DbClient classes, which open their own connections from the connection string.
 */
using CALVONO.Common;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.DbClient;
using CALVONO.Consumer.Data.Entities;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ConsultasClientes = CALVONO.Consumer.Data.CustomQueries.Clientes.Queries;
using ConsultasFinanceiro = CALVONO.Consumer.Data.CustomQueries.Financeiro.Queries;
using ConsultasGerais = CALVONO.Consumer.Data.CustomQueries.Geral.Queries;
using ConsultasPedidos = CALVONO.Consumer.Data.CustomQueries.Pedidos.Queries;
using ConsultasProdutos = CALVONO.Consumer.Data.CustomQueries.Produtos.Queries;

namespace Consumer.Data.Tests
{
    /// <summary>
    /// The given SQL of 010: the report queries (CustomQueries, run through ConsumerContext.Database)
    /// and the ADO classes of DbClient, against the schema's tables and views.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class ConsultasSqlTests
    {
        private readonly DatabaseFixture _db;
        public ConsultasSqlTests(DatabaseFixture db) { _db = db; }

        /// <summary>
        /// A new context for each use, so tests share no tracked entities.
        /// </summary>
        private ConsumerContext Contexto() => new ConsumerContext(_db.ConnectionString);

        /// <summary>
        /// Builds an order opened at abertura and closed an hour later, with the item total,
        /// service and discount set as given.
        /// </summary>
        private static PEDIDOS Fechado(DateTime abertura, decimal itens, decimal servico, decimal desconto)
        {
            // The item tuple is product detail, quantity and unit price, as the quantity sold and
            // the open-order total checked in later tests bear out.
            var p = Semente.Pedido(abertura, 0, (null, 1m, itens));
            p.VALORTOTALITENS = itens; p.TOTALSERVICO = servico; p.TOTALDESCONTO = desconto;
            p.DATAFECHAMENTO = abertura.AddHours(1);
            return p;
        }

        [Fact]
        public void Consultas_de_pedidos_agrupam_o_periodo_pela_visao()
        {
            var dia = new DateTime(2041, 1, 15);
            using (var ctx = Contexto())
            {
                // A closed order that also has a delete date, so neither query may count it.
                var excluido = Fechado(dia.AddHours(13), 99m, 0m, 0m);
                excluido.DATADELETE = dia.AddHours(14);
                ctx.PEDIDOS.AddRange(new[] { Fechado(dia.AddHours(10), 30m, 3m, 1m), Fechado(dia.AddHours(12), 20m, 2m, 0m), Fechado(dia.AddDays(1).AddHours(9), 10m, 0m, 0m), excluido });
                ctx.SaveChanges();

                var consultas = new ConsultasPedidos(ctx);
                var porDia = consultas.GetVendasDiariasPeriodo(dia, dia.AddDays(2));
                // The first day has two orders, (30 + 3 − 1) + (20 + 2 − 0) = 54, and the next day
                // has one of 10; the deleted 99 is absent.
                Assert.Equal(new[] { (dia, 2, 54m), (dia.AddDays(1), 1, 10m) }, porDia.Select(d => (d.Data, d.Qtd, d.Valor)));

                var total = consultas.GetTotalPedidos(dia, dia.AddDays(2));
                // Over both days there are three orders: items of 60 plus service of 5 minus a
                // discount of 1 gives 64, with one item per order on average.
                Assert.Equal((3, 64m, 5m, 1m, 1m), (total.Qtd, total.Valor, total.ValorServico, total.ValorDesconto, total.QuantidadeMediaItensPorPedido));
            }
        }

        [Fact]
        public void Consultas_de_pedidos_contam_servico_e_desconto_vazios_como_zero()
        {
            var dia = new DateTime(2045, 5, 5);
            using (var ctx = Contexto())
            {
                var pedido = Semente.Pedido(dia.AddHours(10), 0, (null, 1m, 25m));
                pedido.VALORTOTALITENS = 25m;     // no service and no discount: both NULL
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();

                var consultas = new ConsultasPedidos(ctx);
                // A total of 25 rather than an empty value shows that NULL service and discount
                // are read as zero, both by day and by hour.
                Assert.Equal(25m, consultas.GetVendasDiariasPeriodo(dia, dia.AddDays(1)).Single().Valor);
                Assert.Equal(25m, consultas.GetPedidosPorHoraDia(dia, dia.AddDays(1)).Single().Valor);
                Assert.Equal(0, consultas.GetItensPorPedidoMedia(dia.AddDays(2), dia.AddDays(3)).MediaItensPed);   // no orders
            }
        }

        [Fact]
        public void Consultas_de_clientes_juntam_pedidos_diretos_e_de_entrega()
        {
            var hoje = DateTime.Today;
            // Two contacts created by raw SQL: one who orders by delivery, and one whose only
            // order is old.
            var cliente = Convert.ToInt32(_db.Sql("INSERT INTO CONTATOS (NOME, TIPO) VALUES ('Cliente de entrega', 'CF') RETURNING CODIGO"));
            var sumido = Convert.ToInt32(_db.Sql("INSERT INTO CONTATOS (NOME, TIPO) VALUES ('Cliente sumido', 'CF') RETURNING CODIGO"));
            using (var ctx = Contexto())
            {
                // The direct order is a year old, outside the 30-day window checked below.
                var direto = Semente.Pedido(hoje.AddYears(-1), 4);
                direto.CODIGOCONTATOCLIENTE = cliente;
                var antigo = Semente.Pedido(hoje.AddDays(-120), 0);
                antigo.CODIGOCONTATOCLIENTE = sumido;
                var entregas = new[] { Semente.Pedido(hoje.AddDays(-9), 0), Semente.Pedido(hoje.AddDays(-5), 0) };
                ctx.PEDIDOS.AddRange(entregas.Append(direto).Append(antigo));
                ctx.SaveChanges();
                // The delivery orders carry no client code; they reach the client only through
                // DELIVERY rows, which need the codes the save assigned.
                foreach (var entrega in entregas)
                    _db.Sql("INSERT INTO DELIVERY (CODIGOPEDIDO, CODIGOCONTATO) VALUES (@p0, @p1)", entrega.CODIGO, cliente);

                var consultas = new ConsultasClientes(ctx);
                // Two orders are counted, both deliveries, so the join through DELIVERY is what
                // links them to the client.
                Assert.Equal(2, consultas.GetClientesTop(hoje.AddDays(-30), hoje.AddDays(1)).Single(c => c.CODIGO == cliente).QTDPEDIDOS);
                Assert.DoesNotContain(consultas.GetClientesInativos(hoje.AddDays(-30), hoje), c => c.CODIGO == cliente);
                // The client whose only order was 120 days ago is expected in the list for the
                // window around that order, and not for the later window, which holds no order of
                // theirs.
                Assert.Contains(consultas.GetClientesInativos(hoje.AddDays(-130), hoje.AddDays(-110)), c => c.CODIGO == sumido);
                Assert.DoesNotContain(consultas.GetClientesInativos(hoje.AddDays(-100), hoje), c => c.CODIGO == sumido);
            }
        }

        [Fact]
        public async Task Consultas_financeiras_leem_pagamentos_sem_pedido_e_o_DRE_de_um_dia_31()
        {
            var dia = new DateTime(2025, 1, 31);
            using (var ctx = Contexto())
            {
                var pedido = Semente.Pedido(dia.AddHours(12), 3);
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();
                // One payment is tied to the order and one has no order at all.
                _db.Sql("INSERT INTO PAGAMENTOS (CODIGOPEDIDO, VALOR, DATAPAGAMENTO) VALUES (@p0, 30, @p1)", pedido.CODIGO, dia.AddHours(13));
                _db.Sql("INSERT INTO PAGAMENTOS (VALOR, DATAPAGAMENTO) VALUES (12, @p0)", dia.AddHours(14));

                var consultas = new ConsultasFinanceiro(ctx);
                // 42 = 30 + 12, so the payment without an order is counted as receivable.
                Assert.Equal(42m, consultas.GetFaturamentoDespesasDiarios(dia, dia.AddDays(1)).Single().ValorReceber);
                // The period starts on a day 31 and spans eleven months; the report only has to
                // return rows.
                Assert.NotEmpty(await consultas.GetRelatorioDREAsync(dia, dia.AddMonths(11)));
            }
        }

        [Fact]
        public void Consultas_de_produtos_e_do_assistente_leem_o_cadastro()
        {
            using (var ctx = Contexto())
            {
                var categoria = Semente.Categoria("Relatorio");
                var lanche = Semente.Produto(categoria, "Lanche relatorio", (int)ProdutoTipos.Simples, true, true);
                var pergunta = new WIZARDPERGUNTAS { DESCRICAO = "Ponto da carne", DATAINSERT = DateTime.Now };
                ctx.PRODUTODETALHE.Add(lanche);
                ctx.WIZARDOPCOES.Add(new WIZARDOPCOES { WIZARDPERGUNTAS = pergunta, DESCRICAO = "Mal passado", DATAINSERT = DateTime.Now });
                // This first save assigns lanche.CODIGO, which the WIZARD row below sets by value
                // rather than through a navigation property.
                ctx.SaveChanges();
                ctx.PRODUTODETALHEWIZARD.Add(new PRODUTODETALHEWIZARD { PRODUTODETALHE = lanche, TITULO = "Monte o lanche", STATUS = 1 });
                ctx.WIZARD.Add(new WIZARD { CODIGOPRODUTODETALHE = lanche.CODIGO, WIZARDPERGUNTAS = pergunta, DATAINSERT = DateTime.Now });
                ctx.PEDIDOS.Add(Semente.Pedido(new DateTime(2042, 2, 2), 0, (lanche.CODIGO, 3m, 8m)));
                ctx.SaveChanges();

                var vendido = new ConsultasProdutos(ctx).GetListaProdutos().Single(p => p.CodigoProdutoDetalhe == lanche.CODIGO);
                Assert.Equal(("Lanche relatorio", "Relatorio", 3m), (vendido.Nome, vendido.DescricaoCategoria, vendido.QuantidadeVendida));
                // The code looked up is CODIGOPRODUTO, the product behind the detail, not the
                // detail's own code.
                Assert.Contains(lanche.CODIGOPRODUTO, ctx.ObterCodigosComWizardAtivo());
                // The server clock only has to be within five minutes of the local one, which
                // allows for a difference between the two clocks.
                Assert.True(Math.Abs((new ConsultasGerais(ctx).ObterDataHoraServidor() - DateTime.Now).TotalMinutes) < 5);
            }
        }

        [Fact]
        public void Classes_do_DbClient_leem_pedidos_e_configuracao_pelo_seu_SQL()
        {
            int codigo;
            using (var ctx = Contexto())
            {
                var pedido = Semente.Pedido(new DateTime(2043, 3, 3, 19, 0, 0), 143, (null, 2m, 5m), (null, 1m, 4m));
                pedido.NOME = "Mesa da janela";
                // The second item, 1 × 4, is flagged deleted, so only 2 × 5 should count.
                pedido.ITENSPEDIDO.Last().DATADELETE = DateTime.Now;
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();
                codigo = pedido.CODIGO;
            }

            // clsPedidos opens its own connection and holds the order it finds in its properties.
            var pedidos = new clsPedidos(_db.ConnectionString);
            Assert.True(pedidos.Pesquisar(codigo));
            Assert.Equal(("Mesa da janela", 143, new DateTime(2043, 3, 3, 19, 0, 0)), (pedidos.Nome, pedidos.Numero, pedidos.DataAbertura));
            // One live item by default, and two when deleted ones are included.
            Assert.Equal(1, pedidos.ObterQuantidadeItens());
            Assert.Equal(2, pedidos.ObterQuantidadeItens(incluirMarcadosComoExcluidos: true));
            // An unknown code returns false rather than throwing.
            Assert.False(pedidos.Pesquisar(-5));

            // The open order's title joins this static label to the order number, giving "Mesa
            // 143"; the total of 10 is the live item alone.
            clsParametros.MesaOuComandaDescricao = "Mesa";
            var abertos = pedidos.ListarPedidosAbertos().Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["Codigo"]) == codigo);
            Assert.Equal(("Mesa 143", 10m), ((string)abertos["TituloPedido"], Convert.ToDecimal(abertos["Total"])));

            var config = new clsConfig(_db.ConnectionString);
            // Reads the CONFIG row that DatabaseFixture inserts; the message is shown if the read
            // fails.
            var lida = config.PesquisarNovo();
            Assert.True(lida.Success, lida.Message);
            Assert.Equal(("Restaurante de Teste", 5, "S"), (config.NomeEstabelecimento, config.NumeroFichas, config.ImprimirContaAoMarcarFechamento));
            Assert.NotNull(config.ObterDataHoraServidor());
        }

        [Fact]
        public void Itens_de_cozinha_por_imprimir_chegam_ao_produto_pelo_detalhe()
        {
            int codigo;
            using (var ctx = Contexto())
            {
                // The API and the Mobile app record an item by its product detail only.
                var prato = Semente.Produto(Semente.Categoria("Pratos"), "Tilapia", (int)ProdutoTipos.Simples, true, true);
                // Marked as a kitchen item with its own kitchen, so the pending listing can show
                // that kitchen's name.
                prato.PRODUTOS.ITEMCOZINHA = "S";
                prato.PRODUTOS.COZINHAS = new COZINHAS { DESCRICAO = "Cozinha quente" };
                ctx.PRODUTODETALHE.Add(prato);
                ctx.SaveChanges();
                // The item points only at the product detail, so the listing has to reach the
                // product and its kitchen from there.
                var pedido = Semente.Pedido(new DateTime(2044, 4, 4, 20, 0, 0), 7, (prato.CODIGO, 1m, 30m));
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();
                codigo = pedido.CODIGO;
            }

            var itens = new clsItensPedido(_db.ConnectionString);
            var pendente = itens.ListarTodos(codigo, true, false).Rows.Cast<DataRow>().Single();
            Assert.Equal(("Tilapia", "Cozinha quente"), ((string)pendente["Nome"], (string)pendente["DescricaoCozinha"]));
            // Marking the item printed with "S" takes it out of the pending listing.
            itens.AlterarItemImpresso(Convert.ToInt32(pendente["Codigo"]), "S");
            Assert.Empty(itens.ListarTodos(codigo, true, false).Rows);
        }

        /// <summary>
        /// Saves an order with one item of 20 in its own context and returns the code the save
        /// assigned.
        /// </summary>
        private int NovoPedido(DateTime abertura, int numero)
        {
            using (var ctx = Contexto())
            {
                var pedido = Semente.Pedido(abertura, numero, (null, 1m, 20m));
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();
                return pedido.CODIGO;
            }
        }

        /// <summary>
        /// Inserts a contact by raw SQL and returns the code that RETURNING gives back.
        /// </summary>
        private int NovoContato(string nome) =>
            Convert.ToInt32(_db.Sql("INSERT INTO CONTATOS (NOME, FONEPRINCIPAL) VALUES (@p0, '') RETURNING CODIGO", nome));

        [Fact]
        public void Pedido_marcado_como_fiado_aparece_assim_no_historico()
        {
            var dia = new DateTime(2046, 6, 6);
            var codigo = NovoPedido(dia.AddHours(12), 0);
            var cliente = NovoContato("Cliente do fiado");

            var pedidos = new clsPedidos(_db.ConnectionString);
            Assert.True(pedidos.Pesquisar(codigo));
            // The order is loaded first and then marked on account for the new client.
            pedidos.MarcarFiado(codigo, cliente);

            // Only this day's order falls in the window, and the history shows status "FF" with
            // the client's name.
            var historico = pedidos.PesquisarHistoricoPedidos(dia, dia.AddDays(1), null, null, null).Rows.Cast<DataRow>().Single();
            Assert.Equal((codigo, "FF", "Cliente do fiado"), (Convert.ToInt32(historico["CODIGO"]), (string)historico["STATUS"], (string)historico["NOMECLIENTE"]));
        }

        [Fact]
        public void Entrega_e_conta_corrente_gravam_o_que_recebem()
        {
            var codigo = NovoPedido(new DateTime(2047, 7, 7, 20, 0, 0), 0);
            var entrega = new clsDelivery(_db.ConnectionString) { CodigoPedido = codigo, Nome = "Ana", Frete = 7.5m };
            entrega.Inserir();
            entrega.Endereco = "Rua Nova";
            // A second Inserir on the same order with a new address. Reading back gives the latest
            // address, and the freight from the first call carries over.
            entrega.Inserir();
            var lida = new clsDelivery(_db.ConnectionString);
            Assert.True(lida.Pesquisar(codigo));
            Assert.Equal(("Rua Nova", 7.5m), (lida.Endereco, lida.Frete));

            var cliente = NovoContato("Cliente da conta");
            var credito = new clsContaCorrente(_db.ConnectionString) { CodigoCliente = cliente, Observacao = "", DataHora = DateTime.Now, SaldoInicial = 0m, Credito = 40m, SaldoFinal = 40m, Importado = "N" };
            credito.Inserir();
            // Reversing the 40 credit without a payment adds an entry with a debit of −40 and a
            // final balance of 0 that points back at the credit, and brings the contact's balance
            // back to 0.
            new clsContaCorrente(_db.ConnectionString).Estornar(credito.Codigo, false, "lancado errado");
            var estorno = new clsContaCorrente(_db.ConnectionString);
            Assert.True(estorno.PesquisarUltimo(cliente));
            Assert.Equal((-40m, 0m, (int?)credito.Codigo), (estorno.Debito, estorno.SaldoFinal, estorno.CodigoContaEstornada));
            Assert.Equal(0m, Convert.ToDecimal(_db.Sql("SELECT SALDOATUALCONTACORRENTE FROM CONTATOS WHERE CODIGO = @p0", cliente)));

            // Reversing a receipt that went through a closed register deletes the payment and takes it out of that register.
            var operador = _db.Sql("INSERT INTO USUARIOS (LOGIN, CODIGOCONTATO) VALUES ('caixa do estorno', @p0) RETURNING CODIGO", NovoContato("Operador"));
            // A register that is already closed, with a final balance of 100.
            var caixa = _db.Sql("INSERT INTO CAIXA (CODIGOUSUARIO, DATAABERTURA, DATAFECHAMENTO, SALDOINICIAL, SALDOFINAL) VALUES (@p0, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 0, 100) RETURNING CODIGO", operador);
            var pagamento = Convert.ToInt32(_db.Sql("INSERT INTO PAGAMENTOS (CODIGOFORMAPAGAMENTO, VALOR, CODIGOCAIXA, DATACREDITO) VALUES (1, 25, @p0, CURRENT_TIMESTAMP) RETURNING CODIGO", caixa));
            var recebido = new clsContaCorrente(_db.ConnectionString) { CodigoCliente = cliente, Observacao = "", DataHora = DateTime.Now, SaldoInicial = 0m, Credito = 25m, SaldoFinal = 25m, CodigoPagamento = pagamento, Importado = "N" };
            recebido.Inserir();
            // With true, reversing the 25 receipt also clears the entry's payment link and flags
            // the payment deleted. It records a 25 exit operation of type E in the register and
            // lowers the register's final balance to 100 − 25 = 75.
            new clsContaCorrente(_db.ConnectionString).Estornar(recebido.Codigo, true, "recebido errado");
            Assert.Equal(0m, Convert.ToDecimal(_db.Sql("SELECT SALDOATUALCONTACORRENTE FROM CONTATOS WHERE CODIGO = @p0", cliente)));
            Assert.Equal(DBNull.Value, _db.Sql("SELECT CODIGOPAGAMENTO FROM CONTACORRENTE WHERE CODIGO = @p0", recebido.Codigo));
            Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATADELETE FROM PAGAMENTOS WHERE CODIGO = @p0", pagamento));
            Assert.Equal(25m, Convert.ToDecimal(_db.Sql("SELECT VALORSAIDA FROM CAIXAOPERACAO WHERE CODIGOCAIXA = @p0 AND TIPO = 'E'", caixa)));
            Assert.Equal(75m, Convert.ToDecimal(_db.Sql("SELECT SALDOFINAL FROM CAIXA WHERE CODIGO = @p0", caixa)));
        }

        [Fact]
        public void Senha_pedida_enquanto_outro_caixa_escolhe_a_sua_vem_depois_dela()
        {
            // Two orders opened a minute apart.
            var primeiro = NovoPedido(new DateTime(2048, 8, 8, 19, 0, 0), -1);
            var segundo = NovoPedido(new DateTime(2048, 8, 8, 19, 1, 0), -1);
            using (var outroCaixa = new FbConnection(_db.ConnectionString))
            {
                outroCaixa.Open();
                // This transaction takes the next ticket and keeps the PedidoSenha row locked
                // until it commits.
                var transacao = outroCaixa.BeginTransaction();
                // COALESCE starts from NumeroInicial − 1 when no ticket has been issued yet, so
                // the first ticket is NumeroInicial.
                var senha = Convert.ToInt32(new FbCommand("UPDATE PedidoSenha SET NumeroAtual = COALESCE(NumeroAtual, NumeroInicial - 1) + 1 RETURNING NumeroAtual", outroCaixa, transacao).ExecuteScalar());

                // The second request runs on its own connection and has to wait on the row the
                // other transaction holds.
                var pedida = Task.Run(() => new clsPedidoSenha(_db.ConnectionString).Incrementar(segundo));
                // Waits until the second request is held by the other register's lock (or has already failed).
                SpinWait.SpinUntil(() => pedida.IsCompleted || Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM MON$STATEMENTS WHERE MON$STATE = 1 AND MON$ATTACHMENT_ID <> CURRENT_CONNECTION AND MON$SQL_TEXT LIKE 'UPDATE PedidoSenha SET NumeroAtual=NumeroAtual%'")) > 0, 30000);
                // The other register records its ticket on the first order and commits, which
                // releases the lock.
                new FbCommand("UPDATE Pedidos SET Senha = " + senha + " WHERE Codigo = " + primeiro, outroCaixa, transacao).ExecuteNonQuery();
                transacao.Commit();

                // The waiting request must see the committed ticket and return the next one, senha
                // + 1.
                Assert.Equal(senha + 1, pedida.Result);
            }
        }
    }
}
