/*
 * Answers two access questions with raw parameterised SQL through the Entity Framework context: it
 * reads a user's record from vwUsuarios, and it checks whether vwAcesso has a row linking a user
 * to a permission.
 */
using System.Collections.Generic;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using FirebirdSql.Data.FirebirdClient;
using Consumer.ServiceAbstractions.Repositories.Acesso;

namespace Consumer.Services.Infra.Repositories
{
    public class AcessoRepository : EFRepository<ConsumerContext>, IAcessoRepository, IRepository
    {
        public AcessoRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns the first matching row's Codigo, Tipo and Ativo, or null when no user has that
        /// code. Nothing here tests Tipo or Ativo, so the caller decides from the returned fields.
        /// </summary>
        public UsuarioInfo VerificarAdministrador(int codUsuario)
        {
            return this.Db.Database.SqlQuery<UsuarioInfo>
                                    (
                                        "select Codigo, Tipo, Ativo from vwUsuarios where " +
                                        "  Codigo = @Codigo ",
                                        new List<FbParameter>() {new FbParameter("@Codigo", codUsuario)}.ToArray()).FirstOrDefault();
        }

        public bool VerificarPermissao(int codUsuario, int codPermissao)
        {
            bool result = false;

            // Selecting int? lets FirstOrDefault yield null when no row matches. For example, user
            // 5 with a vwAcesso row for permission 12 gives true, and without such a row gives
            // false; a matching row whose Codigo is null also gives false.
            var opc = this.Db.Database.SqlQuery<int?>
                                       (
                                          "select Codigo from vwAcesso where " +
                                          "  Usuario = @Usuario and " +
                                          "  Permissao = @Permissao ",
                                          new List<FbParameter>() { new FbParameter("@Usuario", codUsuario), new FbParameter("@Permissao", codPermissao) }.ToArray()).FirstOrDefault();

            if (opc.HasValue) result = true;

            return result;
        }
    }
}
