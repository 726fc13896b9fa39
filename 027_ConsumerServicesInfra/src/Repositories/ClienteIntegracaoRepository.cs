using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for the links between a contact and its id on an integration (CLIENTEINTEGRACAO);
    /// a link is active while DATADELETE is null.
    /// </summary>
    public class ClienteIntegracaoRepository : EFCrudRepository<CLIENTEINTEGRACAO, int, ConsumerContext>, IClienteIntegracaoRepository
    {
        public ClienteIntegracaoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<CLIENTEINTEGRACAO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public bool ExisteParaContatoEOrigem(int codContato, string origem)
        {
            return Db.CLIENTEINTEGRACAO.Any(r => r.CODIGOCONTATO == codContato && r.ORIGEM == origem && r.DATADELETE == null);
        }

        /// <summary>Tracked, so the caller can re-point or delete them and save.</summary>
        public IEnumerable<CLIENTEINTEGRACAO> ListarAtivosDoContato(int codContato)
        {
            return Db.CLIENTEINTEGRACAO.Where(r => r.CODIGOCONTATO == codContato && r.DATADELETE == null).OrderBy(r => r.CODIGO).ToList();
        }
    }
}
