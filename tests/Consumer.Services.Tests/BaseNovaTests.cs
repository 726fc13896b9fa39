/*
 * Checks that services can read rows inserted with only the columns other programs write, leaving
 * the rest to schema defaults. It also checks that clearing the base empties orders and their
 * items but keeps users. The clearing test runs on its own TestDatabase, handed to the factory
 * through its connection string, so the shared database keeps its data.
 */
using System;
using Tests.Shared;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// Jobs on a database just made from database/schema.sql: rows that other programs write without the
    /// columns they leave to the schema, and the clearing of the operational data.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class BaseNovaTests
    {
        private readonly ServicosFixture _db;
        public BaseNovaTests(ServicosFixture db) { _db = db; }

        [Fact]
        public void Campanha_sem_validade_e_mensagem_sem_numero_de_retirada_sao_lidas()
        {
            // The campaign is inserted without any validity period, the case the cashback reader
            // must accept.
            var campanha = _db.Inserir("INSERT INTO CAMPANHA (NOME, TIPO, PONTUACAOCOMPRA, PONTUACAOTROCA, STATUS, DATAINSERT) " +
                "VALUES ('Volte sempre', 'Cashback', 5, 0, 'Ativa', CURRENT_TIMESTAMP)");
            var cliente = _db.Cliente("Bia Cashback 2201");
            _db.Sql("INSERT INTO CAMPANHACONTATO (CODIGOCAMPANHA, CODIGOCONTATO, SALDOATUAL, DATAINSERT) VALUES (@p0, @p1, 7.5, CURRENT_TIMESTAMP)", campanha, cliente);
            // The queue message sets only its id, tag, name and time, leaving the pickup number
            // unset; SelecionarPrimeira must still find it by tag.
            _db.Sql("INSERT INTO FILAMENSAGEM (ID, TAG, NOME, INSERIDAEM) VALUES ('base-nova-2202', 'base-nova-2202', 'Pedido', CURRENT_TIMESTAMP)");

            using (var fabrica = _db.Fabrica())
            {
                Assert.Equal(7.5m, _db.Ok(fabrica.CriarFidelidadeService(null).RetornarSaldoCashback(cliente)).Model);
                Assert.NotNull(_db.Ok(fabrica.CriarFilaMensagemService(null).SelecionarPrimeira("base-nova-2202")).Model);
                // The connection test only has to succeed.
                _db.Ok(fabrica.CriarTesteConexao(null).Simular(1));
            }
        }

        [Fact]
        public void Limpar_base_apaga_os_pedidos_e_mantem_usuarios()
        {
            // A separate database, since LimparBase would otherwise wipe the shared one.
            using (var banco = new TestDatabase("consumer-limpar-test"))
            {
                // RETURNING CODIGO hands back the new order's key so the item row can point to it.
                var pedido = Convert.ToInt32(banco.Sql("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM) VALUES (5, CURRENT_TIMESTAMP, 1, 1) RETURNING CODIGO"));
                banco.Sql("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, QUANTIDADE, VALORUNITARIO, DATAHORACADASTRO, CODIGOITEMPEDIDOTIPO) VALUES (@p0, 1, 9, CURRENT_TIMESTAMP, 1)", pedido);
                var contato = banco.Sql("INSERT INTO CONTATOS (NOME, TIPO) VALUES ('Caixa', 'AA') RETURNING CODIGO");
                banco.Sql("INSERT INTO USUARIOS (LOGIN, SENHA, TIPO, ATIVO, CODIGOCONTATO) VALUES ('caixa', 'x', 'Atendente', 'S', @p0)", contato);

                using (var fabrica = _db.Fabrica(banco.ConnectionString))
                    _db.Ok(fabrica.CriarClearService(null).LimparBase());

                Assert.Equal(0, Convert.ToInt32(banco.Sql("SELECT COUNT(*) FROM PEDIDOS")));
                Assert.Equal(0, Convert.ToInt32(banco.Sql("SELECT COUNT(*) FROM ITENSPEDIDO")));
                // The one user, with its contact, survives the clearing.
                Assert.Equal(1, Convert.ToInt32(banco.Sql("SELECT COUNT(*) FROM USUARIOS")));
            }
        }
    }
}
