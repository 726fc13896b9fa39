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
    /// <summary>Repository for the order notes (OBSERVACOES), each linked to labels (categories).</summary>
    public class ObservacaoRepository : EFCrudRepository<OBSERVACOES, int, ConsumerContext>, IObservacaoRepository
    {
        public ObservacaoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<OBSERVACOES, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The note with this text, tracked; null when there is none.</summary>
        public OBSERVACOES Selecionar(string descricao)
        {
            return Db.OBSERVACOES.Where(r => r.DESCRICAO == descricao).OrderBy(r => r.CODIGO).FirstOrDefault();
        }

        /// <summary>The note with this text that belongs to the category.</summary>
        public OBSERVACOES Selecionar(string descricao, int codCategoria)
        {
            return Db.OBSERVACOES
                .Where(r => r.DESCRICAO == descricao && r.ETIQUETAS.Any(e => e.CODIGO == codCategoria))
                .OrderBy(r => r.CODIGO)
                .FirstOrDefault();
        }
    }
}
