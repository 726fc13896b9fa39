/*
 * Runs the access and contact services against the shared services database. It covers
 * authentication with a right password, a wrong one and an inactive user, and the permission check
 * that passes with a granted permission or for an administrator. Users get distinct logins per
 * test, and services come from a factory disposed at the end.
 */
using System;
using CALVONO.Consumer.Data.Enumeradores;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Users: login, permissions and their contacts.</summary>
    [Collection(ServicosCollection.Name)]
    public class AcessoTests
    {
        private readonly ServicosFixture _db;
        public AcessoTests(ServicosFixture db) { _db = db; }

        [Fact]
        public void Autentica_com_a_senha_certa_e_recusa_senha_errada_e_usuario_inativo()
        {
            var codUsuario = _db.Usuario("garcom901", "s3nha");
            _db.Usuario("inativo901", "s3nha", ativo: "N");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarAcessoService(null);
                // Ok takes each service result that must have succeeded; the login outcome itself
                // is in Model.Autenticado.
                var certo = _db.Ok(servico.Autenticar("garcom901", "s3nha")).Model;
                Assert.True(certo.Autenticado);
                Assert.Equal((codUsuario, "Operador garcom901", "Atendente"), (certo.Acesso.CodigoUsuario, certo.Acesso.NomeContatoLogado, certo.Acesso.Tipo));

                // The password comparison is case-sensitive: S3NHA fails with the
                // invalid-credentials message.
                var errado = _db.Ok(servico.Autenticar("garcom901", "S3NHA")).Model;
                Assert.Equal((false, "Usuário ou senha inválidos"), (errado.Autenticado, errado.Mensagem));
                // An inactive user is refused even with the right password.
                Assert.False(_db.Ok(servico.Autenticar("inativo901", "s3nha")).Model.Autenticado);
            }
        }

        [Fact]
        public void Permissao_so_com_acesso_ou_administrador_e_contato_de_usuario_nao_e_excluido()
        {
            var codAtendente = _db.Usuario("atendente902");
            var codGerente = _db.Usuario("gerente902");
            var codAdmin = _db.Usuario("admin902", tipo: "Administrador");
            // Only the manager gets the cash-register permission row; the attendant and the
            // administrator have none.
            _db.Sql("INSERT INTO ACESSO (USUARIO, PERMISSAO) VALUES (@p0, @p1)", codGerente, (int)Permissoes.AbrirFecharCaixa);
            using (var fabrica = _db.Fabrica())
            {
                var acesso = fabrica.CriarAcessoService(null);
                Assert.False(_db.Ok(acesso.VerificarPermissaoOuAdmin(codAtendente, Permissoes.AbrirFecharCaixa)).Model);
                Assert.True(_db.Ok(acesso.VerificarPermissaoOuAdmin(codGerente, Permissoes.AbrirFecharCaixa)).Model);
                // The administrator passes by type alone, looked up here by login instead of code.
                Assert.True(_db.Ok(acesso.VerificarPermissaoOuAdmin("admin902", Permissoes.AbrirFecharCaixa)).Model);
                // An unknown user makes the call fail rather than return false in Model.
                Assert.False(acesso.VerificarPermissaoOuAdmin(-902, Permissoes.AbrirFecharCaixa).Success); // unknown user

                var codContato = Convert.ToInt32(_db.Sql("SELECT CODIGOCONTATO FROM USUARIOS WHERE CODIGO = @p0", codAdmin));
                // Deleting a contact tied to a user is refused with a message, and DATADELETE
                // stays null, so no soft delete took place.
                Assert.Contains("vinculado a um usuário", fabrica.CriarContatoService(null).Excluir(codContato).Message);
                Assert.Equal(DBNull.Value, _db.Sql("SELECT DATADELETE FROM CONTATOS WHERE CODIGO = @p0", codContato));
            }
        }
    }
}
