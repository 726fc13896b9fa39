/*
 * Reads and checks ICMS configuration rows in CONFIGICMS through the inherited Db context. Listing
 * and search cover only rows whose CODIGOPRODUTO is null, while the name check and single-row
 * selection consider every row. VerificarNomeDisponivel and SelecionarConfiguracao wrap failures
 * in their response object, whereas Listar and Pesquisar let exceptions propagate.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Consumer.Services.Fiscal
{
    public class ConfigIcmsService : ServiceContext
    {
        public ConfigIcmsService()
        {
        }

        public ConfigIcmsService(ILogger logger, DbAccessSettings settings) : base(logger, settings)
        {
        }

        public ConfigIcmsService(ILogger logger, ConsumerContext context) : base(logger, context)
        {
        }

        /// <summary>
        /// Nothing to load; every method queries Db directly.
        /// </summary>
        public override void Inicializar()
        {
        }

        /// <summary>
        /// Counts rows with the same NOME but a different CODIGO. Passing a row's own code while
        /// editing it keeps that row from blocking its own name. For example, renaming row 5 to a
        /// name held only by row 5 returns true.
        /// </summary>
        public SingleResponse<bool> VerificarNomeDisponivel(string nome, short codigo)
        {
            SingleResponse<bool> result;

            try
            {
                var ok = false;
                int count = Db.CONFIGICMS.Where(r => r.NOME.Equals(nome) && r.CODIGO != codigo).Count();

                if (count == 0)
                {
                    ok = true;
                }

                result = new SingleResponse<bool>() { Model = ok };
            }
            catch (Exception ex)
            {
                result = new SingleResponse<bool>(ex);
            }

            return result;
        }

        public List<CONFIGICMS> Listar()
        {
            System.Linq.Expressions.Expression<Func<CONFIGICMS, bool>> filter = r => r.CODIGOPRODUTO == null;

            // AsNoTracking returns entities the context does not track, so edits to the returned
            // list are not picked up by a later save on this context.
            List<CONFIGICMS> list = Db.CONFIGICMS.Where(filter).AsNoTracking().OrderBy(r => r.NOME).ToList();

            return list;
        }

        public ListResponse<ResultadoPesquisaConfigIcms> Pesquisar(string criterio)
        {
            System.Linq.Expressions.Expression<Func<CONFIGICMS, bool>> filter = r => r.CODIGOPRODUTO == null;

            // A null or empty criterio keeps only the base filter and returns every row with a
            // null CODIGOPRODUTO. Otherwise NOME must contain the criterion, with both sides
            // upper-cased. Results are not ordered.
            if (!string.IsNullOrEmpty(criterio))
            {
                filter = filter.And(r => r.NOME.ToUpper().Contains(criterio.ToUpper()));
            }

            List<ResultadoPesquisaConfigIcms> resultadoQuery = Db.CONFIGICMS.Where(filter)
                .Select(r => new ResultadoPesquisaConfigIcms
                {
                    Codigo = r.CODIGO,
                    Nome = r.NOME,
                    SituacaoTributaria = r.SITUACAOTRIBUTARIA,
                    AliquotaIcms = r.ALIQUOTAICMS,
                    PercentualReducaoBCIcms = r.PERCENTUALREDUCAOBCICMS,
                    CfopDescricao = r.CFOP1.CODIGODESCRICAO,
                    OrigemMercadoriaDescricao = r.ORIGEMMERCADORIA1.CODIGODESCRICAO,
                    SituacaoTributariaDescricao = r.SITUACAOTRIBUTARIA1.CODIGODESCRICAO
                }).ToList();

            var result = new ListResponse<ResultadoPesquisaConfigIcms>()
            {
                Model = resultadoQuery
            };

            return result;
        }

        public SingleResponse<CONFIGICMS> SelecionarConfiguracao(short codigo)
        {
            SingleResponse<CONFIGICMS> result = null;

            try
            {
                // A missing code yields null, which is passed into the response instead of raising
                // an error.
                CONFIGICMS configIcms = Db.CONFIGICMS.Where(r => r.CODIGO == codigo).FirstOrDefault();

                result = new SingleResponse<CONFIGICMS>(configIcms);
            }
            catch (Exception ex)
            {
                result = new SingleResponse<CONFIGICMS>(ex);
            }

            return result;
        }

    }
}
