/*
 * Writes a contact, a user linked to it and a CONTATOFUNCAO row giving the contact function 3. It
 * then reads the user through the contact and the contact through the collaborator and customer
 * queries. The function filter separates collaborators: the contact is found under function 3, not
 * under function 1, and is not returned as a customer.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>Users, their contacts and the collaborators' functions.</summary>
    [Collection(InfraCollection.Name)]
    public class UsuariosTests
    {
        private readonly InfraFixture _db;
        public UsuariosTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Grava_usuario_e_colaborador_e_le_pelo_contato_e_pela_funcao()
        {
            using (var unidade = _db.Unidade())
            {
                var codContato = unidade.Unit.Contato.Add(new CONTATOS { NOME = "ENTREGADOR 706", TIPO = "AA", BLOQUEARVENDAAPOSLIMITE = "N" });
                var codUsuario = unidade.Unit.Usuario.Add(new USUARIOS { CODIGOCONTATO = codContato, LOGIN = "ent706", TIPO = "Atendente", SENHA = "x", ATIVO = "S" });
                // The function link is written in plain SQL through the fixture, outside the EF
                // unit.
                _db.Sql("INSERT INTO CONTATOFUNCAO (CODIGOCONTATO, CODIGOFUNCAO) VALUES (@p0, 3)", codContato);

                // SelecionarContato finds the user by its contact code; -1 gives null.
                Assert.Equal(codUsuario, unidade.Unit.Usuario.SelecionarContato(codContato).CODIGO);
                Assert.Equal("ent706", unidade.Unit.Usuario.Selecionar(codUsuario).LOGIN);
                Assert.Null(unidade.Unit.Usuario.SelecionarContato(-1));

                // Arguments are the contact code, the true flag and function code 3, which matches
                // the inserted link.
                Assert.Equal(codContato, unidade.Unit.Contato.SelecionarColaborador(codContato, true, 3).CODIGO);
                Assert.Null(unidade.Unit.Contato.SelecionarColaborador(codContato, true, 1)); // not a supervisor
                Assert.Null(unidade.Unit.Contato.SelecionarCliente(codContato, true));       // not a customer
                Assert.Contains(codContato, unidade.Unit.Contato.ListarColaboradores(false, 3).Select(c => c.CODIGO));
                Assert.DoesNotContain(codContato, unidade.Unit.Contato.ListarColaboradores(false, 1).Select(c => c.CODIGO));
            }
        }
    }
}
