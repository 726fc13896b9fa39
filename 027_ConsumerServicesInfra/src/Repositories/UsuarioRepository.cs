/*
 * Gives CRUD access to user rows over ConsumerContext. It adds two tracked lookups: one by the
 * user's CODIGO and one by the linked contact.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Repository for the users (USUARIOS), each tied to a contact.</summary>
    public class UsuarioRepository : EFCrudRepository<USUARIOS, int, ConsumerContext>, IUsuarioRepository
    {
        public UsuarioRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<USUARIOS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public USUARIOS Selecionar(int codigo)
        {
            // The user is tracked, so changes to it are picked up by the context's next
            // SaveChanges. It returns null when the code does not exist.
            return Db.USUARIOS.FirstOrDefault(r => r.CODIGO == codigo);
        }

        public USUARIOS SelecionarContato(int codContato)
        {
            // If a contact has several users, ordering by CODIGO returns the one with the lowest
            // code. It returns null when the contact has no user.
            return Db.USUARIOS.Where(r => r.CODIGOCONTATO == codContato).OrderBy(r => r.CODIGO).FirstOrDefault();
        }
    }
}
