/*
 * Provides reads, saves, an active-product check and soft deletion for the ETIQUETAS table, which
 * the messages call categories. Every method catches its own exceptions and returns a response
 * object instead of throwing. The two list methods pass their filtered query through Ordenar, and
 * Salvar calls VerificarExistencia before writing. Excluir never removes the row: it marks
 * DATADELETE, and both list methods hide rows where that column is set.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Data.Entities;
using Consumer.ServiceAbstractions;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Requests;
using Consumer.Services.Infra.Repositories;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.Resources.Services;
using Consumer.Services.Infra.Services;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Validation;
using CALVONO.Common;
using CALVONO.Common.Extensions.ExceptionExtensions;
using CALVONO.Common.Extensions.StringExtensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Resources.ServicoPreco;
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Security;
using Consumer.Utils.Extensions.Responses;
using Consumer.Resources.Services;

namespace Consumer.Services.Produto
{
    public class EtiquetaService : ServiceContext
    {
        public EtiquetaService(ILogger logger, string connectionString) : base(logger, connectionString) { }

        public EtiquetaService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Sort order depends on the static DbSetProdutoExtensions.OrdenacaoCategorias setting.
        /// When it equals the description of OpcoesOrdenacaoProduto.Categorias, rows are sorted by
        /// DESCRICAO alone; any other value sorts by ORDEM and then by DESCRICAO.
        /// </summary>
        private IQueryable<ETIQUETAS> Ordenar(IQueryable<ETIQUETAS> query)
        {
            if (DbSetProdutoExtensions.OrdenacaoCategorias == OpcoesOrdenacaoProduto.Categorias.GetDescription())
                query = query.OrderBy(r => r.DESCRICAO);
            else
                query = query.OrderBy(r => r.ORDEM).ThenBy(r => r.DESCRICAO);

            return query;
        }

        public ListResponse<ETIQUETAS> Listar()
        {
            ListResponse<ETIQUETAS> listResponse = null;
            try
            {
                // Rows with DATADELETE set were soft-deleted by Excluir and stay out of the list.
                var query = Db.ETIQUETAS.Where(r => r.DATADELETE == null);
                query = Ordenar(query);
                listResponse = new ListResponse<ETIQUETAS>(query.ToList());
            }
            catch (Exception ex)
            {
                // Failures come back as an unsuccessful response carrying the innermost exception
                // message rather than propagating.
                listResponse = new ListResponse<ETIQUETAS>(false, PadraoRes.ErroAoPesquisar + " " + ex.GetInnerMostExceptionMessage());
            }
            return listResponse;
        }

        public ListResponse<ETIQUETAS> ListarComProdutos(bool apenasVenda)
        {
            ListResponse<ETIQUETAS> listResponse = null;
            try
            {
                // A category is kept only if at least one of its products has DESCONTINUADO equal
                // to "N", so a category whose products are all discontinued is left out.
                var query = Db.ETIQUETAS.Where(r => r.DATADELETE == null && r.PRODUTOS.Where(p => p.DESCONTINUADO == "N").Count() > 0);
                // apenasVenda narrows the result to rows whose TIPO is "P".
                if (apenasVenda) query = query.Where(r => r.TIPO == "P");
                query = Ordenar(query);
                listResponse = new ListResponse<ETIQUETAS>(query.ToList());
            }
            catch (Exception ex)
            {
                listResponse = new ListResponse<ETIQUETAS>(false, PadraoRes.ErroAoPesquisar + " " + ex.GetInnerMostExceptionMessage());
            }
            return listResponse;
        }

        /// <summary>
        /// Model is true when the name is free to use. Modelo.Nome must not be null, because
        /// ToLower runs before the try.
        /// </summary>
        private SingleResponse<bool> VerificarExistencia(EtiquetaViewModel modelo)
        {
            SingleResponse<bool> singleResponse = null;
            var minusculo = modelo.Nome.ToLower();
            try
            {
                // Both sides are lowercased, so "Bebidas" and "BEBIDAS" count as the same name.
                // The record's own CODIGO is excluded, so saving an edit without renaming still
                // passes. Soft-deleted rows are also checked, but Excluir has already prefixed
                // their descriptions.
                var count = Db.ETIQUETAS.Where(r => r.CODIGO != modelo.Codigo && r.DESCRICAO.ToLower() == minusculo).Count();
                singleResponse = new SingleResponse<bool> { Model = count == 0 };
            }
            catch (Exception ex)
            {
                singleResponse = new SingleResponse<bool>(false, ex.GetInnerMostExceptionMessage());
            }

            return singleResponse;
        }

        public ExecutionResponse Salvar(EtiquetaViewModel modelo)
        {
            ExecutionResponse executionResponse = null;
            ETIQUETAS entity = null;
            var insert = false;

            // A failed lookup is returned as is, while a taken name gets the duplicate-name
            // message. Either way, nothing is written.
            var executionResponseExistencia = VerificarExistencia(modelo);
            if (!executionResponseExistencia.Success)
            {
                return executionResponseExistencia.ToExecutionResponse();
            }
            if (!executionResponseExistencia.Model)
            {
                executionResponse = new ExecutionResponse(false, string.Format(EtiquetaServiceRes.JaExisteUmaCategoriaComNome, modelo.Nome));
                return executionResponse;
            }

            try
            {
                // Codigo 0 means a new row; any other value loads the existing row by CODIGO.
                if (modelo.Codigo == 0)
                {
                    insert = true;
                    entity = new ETIQUETAS();
                }
                else
                {
                    entity = Db.ETIQUETAS.Where(r => r.CODIGO == modelo.Codigo).FirstOrDefault();
                }

                // Only DESCRICAO and TIPO come from the model; ORDEM and DATADELETE on an existing
                // row are left unchanged.
                entity.DESCRICAO = modelo.Nome;
                entity.TIPO = modelo.Tipo;
                // The entity state is set explicitly because a new ETIQUETAS instance is not yet
                // attached to the context.
                Db.Entry(entity).State = insert ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified;
                Db.SaveChanges();
                executionResponse = new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                executionResponse = new ExecutionResponse(false, PadraoRes.ErroAoSalvar + " " + ex.GetInnerMostExceptionMessage());
            }

            return executionResponse;
        }

        /// <summary>
        /// Returns true when the category exists and has at least one product that is either not
        /// discontinued or has a PRODUTODETALHE row without DATADELETE. An unknown code gives
        /// false.
        /// </summary>
        public SingleResponse<bool> VerificarProdutoAtivo(int codigoEtiqueta)
        {
            SingleResponse<bool> executionResponse = null;
            bool found = false;
            try
            {
                found = Db.ETIQUETAS
                            .Any(e => e.CODIGO == codigoEtiqueta 
                                      && e.PRODUTOS.Any(p => p.DESCONTINUADO == "N" ||
                                                             p.PRODUTODETALHE.Any(pd => pd.DATADELETE == null)));
                executionResponse = new SingleResponse<bool> { Model = found };
            }
            catch (Exception ex)
            {
                executionResponse = new SingleResponse<bool>(false, PadraoRes.ErroAoPesquisar + " " + ex.GetInnerMostExceptionMessage());
            }

            return executionResponse;
        }

        public IExecutionResponse Excluir(int codigo)
        {
            IExecutionResponse response;
            try
            {
                var entity = Db.ETIQUETAS.Where(r => r.CODIGO == codigo).FirstOrDefault();
                // Both this exception and the one below are caught in the same method. They are
                // logged, and the caller receives only the generic deletion message.
                if (entity == null)
                    throw new DBKeyNotFoundException(codigo);

                if (entity.DATADELETE != null)
                    throw new RuleValidationException("Categoria já excluída.");

                var repository = ((IRepositoryFactory)new RepositoryFactory(this.Db)).CriarDbRepository();
                // The deletion time comes from the database server through the repository, not
                // from the local clock.
                var dataSistema = repository.ObterDataHoraServidor();
                // The "* Excluído * " prefix marks the row in any screen that still shows it and
                // changes the stored description. The result is passed through LadoEsquerdo(50).
                var descricaoExcluida = ("* Excluído * " + entity.DESCRICAO).LadoEsquerdo(50);
                entity.DESCRICAO = descricaoExcluida;
                entity.DATADELETE = dataSistema;
                Db.Entry(entity).State = System.Data.Entity.EntityState.Modified;
                Db.SaveChanges();
                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(false, "Ocorreu um erro ao excluir a categoria.");
            }

            return response;
        }
    }

    /// <summary>
    /// Input for Salvar. Codigo 0 requests an insert, Nome is checked for duplicates, and Tipo is
    /// copied to TIPO.
    /// </summary>
    public class EtiquetaViewModel
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Tipo { get; set; }
    }
}
