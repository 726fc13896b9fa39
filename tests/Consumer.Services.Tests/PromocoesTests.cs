/*
 * Tests for promotion lookup and loyalty-point redemption, run against the shared fixture
 * database. Two helpers insert the rows a test needs. One makes a promotion for a product detail
 * that is valid at every hour of every weekday. The other makes a campaign balance for a new
 * customer and an order with one 2-unit item. Each test inserts its rows first, then opens a
 * factory, calls the services and checks the outcome in the services' responses and straight in
 * the tables.
 */
using System;
using System.Linq;
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Product promotions by schedule and channel, and loyalty points redeemed on order items.</summary>
    [Collection(ServicosCollection.Name)]
    public class PromocoesTests
    {
        /// <summary>
        /// The database is shared by the whole collection, so each test uses its own product-detail
        /// codes and customer names to keep its rows apart from the other tests.
        /// </summary>
        private readonly ServicosFixture _db;
        public PromocoesTests(ServicosFixture db) { _db = db; }

        /// <summary>A promotion for a product detail, all week long, on the desktop only.</summary>
        private int Promocao(int codProdutoDetalhe, string status = "Ativa")
        {
            // Only DESKTOP is set to 1, which is why the Totem lookup in the last test finds
            // nothing. The status is a parameter so that an "Inativa" promotion can be made the
            // same way.
            var codigo = _db.Inserir("INSERT INTO PROMOCAO (NOME, STATUS, DESKTOP, COMANDAMOBILE, CARDAPIODIGITAL, MELDANIA, TOTEM, DATAINSERT) " +
                "VALUES ('Leve 2', @p0, 1, 0, 0, 0, 0, CURRENT_TIMESTAMP)", status);
            // Days 0 to 6, each running from 00:00 to 23:59:59, keep the promotion in force
            // whenever the test happens to run.
            for (var dia = 0; dia < 7; dia++)
                _db.Sql("INSERT INTO PROMOCAOAGENDA (CODIGOPROMOCAO, DIASEMANA, HORAINICIO, HORAFIM, DATAINSERT) VALUES (@p0, @p1, '00:00', '23:59:59', CURRENT_TIMESTAMP)", codigo, dia);
            // VALORQTDPROMOCIONAL 2 and TIPO 'Item Grátis' are the values the first test reads
            // back as ValorQtdPromocional 2 and TiposPromocao.ItemGratis.
            _db.Sql("INSERT INTO PROMOCAOPRODUTODETALHE (CODIGOPROMOCAO, CODIGOPRODUTODETALHE, VALORQTDPROMOCIONAL, TIPO, DATAINSERT) " +
                "VALUES (@p0, @p1, 2, 'Item Grátis', CURRENT_TIMESTAMP)", codigo, codProdutoDetalhe);
            return codigo;
        }

        /// <summary>A customer's balance in a loyalty campaign (10 points a unit) and an order with an item of 2 units.</summary>
        private (int saldo, int pedido, int item) Fidelidade(string cliente, decimal pontos)
        {
            // PONTUACAOTROCA is 10 points per unit. Redeeming the 2-unit item therefore costs 20,
            // which 25 points cover and 15 do not.
            var campanha = _db.Inserir("INSERT INTO CAMPANHA (NOME, TIPO, PONTUACAOCOMPRA, PONTUACAOTROCA, STATUS, VALIDADE, DATAINSERT) " +
                "VALUES ('Pontos', 'Pontos', 1, 10, 'Ativa', 30, CURRENT_TIMESTAMP)");
            var saldo = _db.Inserir("INSERT INTO CAMPANHACONTATO (CODIGOCAMPANHA, CODIGOCONTATO, SALDOATUAL, DATAINSERT) VALUES (@p0, @p1, @p2, CURRENT_TIMESTAMP)",
                campanha, _db.Cliente(cliente), pontos);
            // The order number 1200 is the same on every call; tests tell their orders apart by
            // the returned codes.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM) VALUES (1200, CURRENT_TIMESTAMP, '', 'M', 1, 1)");
            return (saldo, pedido, _db.Inserir("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, QUANTIDADE, VALORUNITARIO, DATAHORACADASTRO, CODIGOITEMPEDIDOTIPO) " +
                "VALUES (@p0, 2, 5, CURRENT_TIMESTAMP, 1)", pedido));
        }

        /// <summary>
        /// Reads the balance directly from the table, so the check does not depend on the service
        /// that changed it.
        /// </summary>
        private decimal Saldo(int codSaldo) => Convert.ToDecimal(_db.Sql("SELECT SALDOATUAL FROM CAMPANHACONTATO WHERE CODIGO = @p0", codSaldo));

        [Fact]
        public void Encontra_a_promocao_vigente_do_produto()
        {
            var codigo = Promocao(1201);
            using (var fabrica = _db.Fabrica())
            {
                // Ok fails the test unless the call succeeded. Model is the promotion found for
                // product detail 1201 on the Desktop channel.
                var promocao = _db.Ok(fabrica.CriarPromocaoService(null).VerificarPromocaoAtiva(1201, PedidoOrigens.Desktop)).Model;
                Assert.Equal(codigo, promocao.Codigo);
                Assert.Equal(TiposPromocao.ItemGratis, promocao.TipoPromo);
                Assert.Equal(2m, promocao.ValorQtdPromocional);
            }
        }

        [Fact]
        public void Resgata_pontos_no_item_e_estorna_ao_cancelar_o_pedido()
        {
            var (codSaldo, codPedido, codItem) = Fidelidade("Ana Pontos 1202", 25m);
            using (var fabrica = _db.Fabrica())
            {
                var campanhas = fabrica.CriarCampanhaService(null);
                // ValidarSaldo makes the service check the balance before debiting. The second
                // test relies on this to get a refusal.
                _db.Ok(campanhas.LancarResgateItem(codSaldo, new LancarResgateItemParam { CodigoItemPedido = codItem, ValidarSaldo = true }));
                Assert.Equal(5m, Saldo(codSaldo)); // 25 - 10 x 2
                // The debit is recorded as a statement row tied to the item, for the full 20
                // points.
                Assert.Equal(20m, Convert.ToDecimal(_db.Sql("SELECT VALORDEBITO FROM CAMPANHAEXTRATO WHERE CODIGOITEMPEDIDO = @p0", codItem)));

                // Cancelling the order gives the 20 points back and marks the statement row with a
                // DATADELETE instead of removing it, as the next two checks show.
                _db.Ok(fabrica.CriarFidelidadeService(null).EstornarResgatePedidoCancelado(codPedido, new EstornoExtratoParam { Motivo = "Desistiu" }));
                Assert.Equal(25m, Saldo(codSaldo));
                Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATADELETE FROM CAMPANHAEXTRATO WHERE CODIGOITEMPEDIDO = @p0", codItem));
            }
        }

        [Fact]
        public void Promocao_fora_do_canal_ou_inativa_nao_vale_e_resgate_sem_saldo_e_recusado()
        {
            Promocao(1203);
            Promocao(1204, status: "Inativa");
            var (codSaldo, _, codItem) = Fidelidade("Rui Pontos 1203", 15m);
            using (var fabrica = _db.Fabrica())
            {
                var promocoes = fabrica.CriarPromocaoService(null);
                // A promotion that does not apply still comes back as a successful call, with a
                // null Model. Ok is used on all three lookups for that reason.
                Assert.NotNull(_db.Ok(promocoes.VerificarPromocaoAtiva(1203, PedidoOrigens.Desktop)).Model);
                Assert.Null(_db.Ok(promocoes.VerificarPromocaoAtiva(1203, PedidoOrigens.Totem)).Model);
                Assert.Null(_db.Ok(promocoes.VerificarPromocaoAtiva(1204, PedidoOrigens.Desktop)).Model);

                // Not wrapped in Ok, because failure is expected here: 15 points are less than the
                // 20 needed.
                var resgate = fabrica.CriarCampanhaService(null).LancarResgateItem(codSaldo, new LancarResgateItemParam { CodigoItemPedido = codItem, ValidarSaldo = true });
                Assert.StartsWith("Saldo insuficiente", resgate.Message);
                Assert.Equal(15m, Saldo(codSaldo));
                // A refused redemption leaves both the balance and the statement untouched.
                Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CAMPANHAEXTRATO WHERE CODIGOITEMPEDIDO = @p0", codItem)));
            }
        }
    }
}
