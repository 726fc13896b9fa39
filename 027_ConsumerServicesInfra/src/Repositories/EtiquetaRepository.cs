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
    /// <summary>Repository for the labels (categories, ETIQUETAS) of products, complements and notes.</summary>
    public class EtiquetaRepository : EFCrudRepository<ETIQUETAS, int, ConsumerContext>, IEtiquetaRepository
    {
        public EtiquetaRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<ETIQUETAS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The highest ORDEM among the active labels of the type; 0 when there is none.</summary>
        public short ObterUltimaOrdem(string tipo)
        {
            return Db.ETIQUETAS
                .Where(r => r.TIPO == tipo && r.DATADELETE == null)
                .Select(r => (short?)r.ORDEM)
                .Max() ?? 0;
        }

        /// <summary>Of the given codes, the active labels never sent to the online catalogue, ascending.</summary>
        public IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos)
        {
            var lista = codigos?.ToList() ?? new List<int>();
            if (!lista.Any())
                return new List<int>();

            return Db.ETIQUETAS
                .Where(r => lista.Contains(r.CODIGO) && r.ULTIMOENVIOEM == null && r.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }
    }
}
