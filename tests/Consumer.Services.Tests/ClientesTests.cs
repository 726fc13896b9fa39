/*
 * Checks the customer services against the shared database: each test seeds contacts through the
 * fixture and builds its services from a factory disposed at the end. It then checks both the
 * service results and the raw CONTATOS, CONTATOCONSOLIDADO and ENDERECO rows read back by SQL.
 * Names and numbers carry a test tag, so each test can pick out its own rows among those that
 * other tests leave behind.
 */
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Customers: merging repeated records, and their delivery addresses.</summary>
    [Collection(ServicosCollection.Name)]
    public class ClientesTests
    {
        /// <summary>
        /// The fixture is shared by the whole collection, and rows written here are never removed,
        /// so every test relies on unique names.
        /// </summary>
        private readonly ServicosFixture _db;
        public ClientesTests(ServicosFixture db) { _db = db; }

        private object Contato(string coluna, int codigo) => _db.Sql($"SELECT {coluna} FROM CONTATOS WHERE CODIGO = @p0", codigo);

        [Fact]
        public void Agrupa_clientes_repetidos_e_unifica_no_principal()
        {
            // The two records differ only in letter case and in CPF punctuation, so grouping has
            // to normalize both to rate the pair EXATA.
            var principal = _db.Cliente("Maria Teste 1101", "123.456.789-09");
            var repetido = _db.Cliente("MARIA TESTE 1101", "12345678909");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarClienteUnificacaoService(null);
                var grupo = _db.Ok(servico.PesquisarGrupos()).Model.Single(g => g.NomePrincipal == "Maria Teste 1101");
                Assert.Equal(("EXATA", principal, 2), (grupo.NivelConfianca, grupo.CodigoPrincipalSugerido, grupo.TotalCadastros)); // same name and CPF

                // Marking a member as Selecionado is what names the principal that
                // UnificarPorLista keeps.
                grupo.Membros.Single(m => m.Codigo == principal).Selecionado = true;
                _db.Ok(servico.UnificarPorLista(grupo.Membros, null, null));
                // After the merge, the repeated record points to the principal, carries a deletion
                // date and gets a CONTATOCONSOLIDADO row, while the principal stays undeleted.
                Assert.Equal(principal, Convert.ToInt32(Contato("CODIGOCONTATOPRINCIPAL", repetido)));
                Assert.NotEqual(DBNull.Value, Contato("DATADELETE", repetido));
                Assert.Equal(DBNull.Value, Contato("DATADELETE", principal));
                Assert.Equal(principal, Convert.ToInt32(_db.Sql("SELECT CODIGOCONTATOPRINCIPAL FROM CONTATOCONSOLIDADO WHERE CODIGOCONTATOSECUNDARIO = @p0", repetido)));
                Assert.DoesNotContain(_db.Ok(servico.PesquisarGrupos()).Model, g => g.NomePrincipal == "Maria Teste 1101");
            }
        }

        [Fact]
        public void Nao_unifica_cliente_com_fiado_e_mantem_um_so_endereco_principal()
        {
            var principal = _db.Cliente("Jose Teste 1102", "987.654.321-00");
            // A balance of 35 gives this record open credit, so the merge must be refused with a
            // message about it and must leave the record unlinked.
            var devedor = _db.Cliente("Jose Teste 1102", "98765432100", saldo: 35m);
            using (var fabrica = _db.Fabrica())
            {
                var unificacao = fabrica.CriarClienteUnificacaoService(null);
                var membros = _db.Ok(unificacao.PesquisarGrupos()).Model.Single(g => g.NomePrincipal == "Jose Teste 1102").Membros;
                membros.Single(m => m.Codigo == principal).Selecionado = true;
                Assert.Contains(unificacao.UnificarPorLista(membros, null, null).ErrorMessages, m => m.Contains("fiado"));
                Assert.Equal(DBNull.Value, Contato("CODIGOCONTATOPRINCIPAL", devedor));

                // A new main address demotes the old one and gives the customer its coordinates.
                var enderecos = fabrica.CriarEnderecoService(null);
                var casa = _db.Ok(enderecos.Salvar(new EnderecoDto { CodigoContato = principal, Logradouro = "Rua A", Cidade = "Lins", UF = "SP", Principal = true, Lat = -21.6 })).Model;
                // Both addresses are saved as main, so saving the second demotes the first
                // (renamed to Outros) and copies its latitude, -21.7, onto the contact.
                var loja = _db.Ok(enderecos.Salvar(new EnderecoDto { CodigoContato = principal, Logradouro = "Rua B", Cidade = "Lins", UF = "SP", Principal = true, Lat = -21.7 })).Model;
                Assert.Equal(loja, _db.Ok(enderecos.SelecionarPrincipal(principal)).Model.Codigo);
                Assert.Equal("Outros", _db.Sql("SELECT DESCRICAO FROM ENDERECO WHERE CODIGO = @p0", casa));
                Assert.Equal(-21.7, Convert.ToDouble(Contato("LAT", principal)));
            }
        }

        [Fact]
        public void Localiza_cliente_pelo_documento_gravado_com_pontuacao()
        {
            var cliente = _db.Cliente("Ana Teste 1103", "111.222.333-96");
            using (var fabrica = _db.Fabrica())
                Assert.Equal(cliente, _db.Ok(fabrica.CriarClienteService(null).SelecionarPorDocumento("11122233396")).Model?.Codigo);
        }
    }
}
