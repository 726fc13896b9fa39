/*
 * Reads and maintains account categories (CATEGORIACONTAS). Revenue categories have TIPO "R" and
 * expense categories "P", and a deleted category is kept with EXCLUIDAEM set. Public methods log
 * failures and return them as response objects, and a ResponseException's own response is passed
 * through unchanged. Excluir runs the same checks as ValidarExclusao before marking the row
 * deleted, then writes a log entry through srvLogGeral, so Inicializar must run before Excluir.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.Extensoes;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.CategoriaContaModels;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Financas
{
    public class CategoriaContaService : ServiceUnit, ICategoriaContaService
    {
        /// <summary>
        /// Created in Inicializar and used only by Excluir; it stays null when SrvFactory is null.
        /// </summary>
        private ILogGeralService srvLogGeral;

        public override void Inicializar()
        {
            // Base initialization runs first so that SrvFactory and Options are ready for the
            // factory call below.
            base.Inicializar();

            srvLogGeral = SrvFactory?.CriarLogGeralService(Options);
        }

        public ListResponse<CategoriaContaItem> ListarReceita()
        {
            try
            {
                // Only revenue categories that are not deleted are returned.
                EFSelectParam<CATEGORIACONTAS> eFSelectParam = new EFSelectParam<CATEGORIACONTAS>
                {
                    Filter = r => r.TIPO == "R" && r.EXCLUIDAEM == null
                };
                // ToList runs the query inside the try, so database errors reach the catch below.
                // Results are sorted by DESCRICAO and mapped to CategoriaContaItem.
                return new ListResponse<CategoriaContaItem>
                    (
                        Options.Unit.CategoriaConta.Select(eFSelectParam).OrderBy(r => r.DESCRICAO).Select(r => new CategoriaContaItem
                        {
                            Codigo = r.CODIGO,
                            Descricao = r.DESCRICAO,
                            CodigoPai = r.CODIGOPAI
                        }).ToList()
                    );
            }
            catch (Exception ex)
            {
                // The exception is logged and returned inside the list response rather than
                // rethrown.
                Logger?.WriteException(ex);
                return new ListResponse<CategoriaContaItem>(ex);
            }
        }

        public ListResponse<CategoriaContaItem> ListarDespesa()
        {
            try
            {
                // Same as ListarReceita except for the type code "P".
                EFSelectParam<CATEGORIACONTAS> eFSelectParam = new EFSelectParam<CATEGORIACONTAS>
                {
                    Filter = r => r.TIPO == "P" && r.EXCLUIDAEM == null
                };
                return new ListResponse<CategoriaContaItem>
                    (
                        Options.Unit.CategoriaConta.Select(eFSelectParam).OrderBy(r => r.DESCRICAO).Select(r => new CategoriaContaItem
                        {
                            Codigo = r.CODIGO,
                            Descricao = r.DESCRICAO,
                            CodigoPai = r.CODIGOPAI
                        }).ToList()
                    );
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CategoriaContaItem>(ex);
            }
        }

        /// <summary>
        /// Loads by key and passes a missing row to ThrowIfNotFound. The callers that catch
        /// ResponseException turn that into their error response.
        /// </summary>
        private CATEGORIACONTAS SelecionarValidacaoInternal(int codCategoria)
        {
            CATEGORIACONTAS categoria = Options.Unit.CategoriaConta.Find(codCategoria);
            ServiceExtensions.ThrowIfNotFound(categoria, codCategoria);
            return categoria;
        }

        /// <summary>
        /// Collects every blocking reason instead of stopping at the first one, and an empty list
        /// means deletion is allowed. There are three checks: the category is already deleted, it
        /// has active child categories, and it has undeleted payable accounts.
        /// </summary>
        private List<string> ValidarExclusaoInternal(int codCategoria)
        {
            List<string> list = new List<string>();
            CATEGORIACONTAS categoria = SelecionarValidacaoInternal(codCategoria);
            // VerificarExcluida reports an already deleted category as a failed response, and its
            // message is added to the list.
            IExecutionResponse executionResponse = categoria.VerificarExcluida();
            if (!executionResponse.Success)
            {
                list.Add(executionResponse.ErrorMessage);
            }

            EFFilterParam<CATEGORIACONTAS> filtroFilhas = new EFFilterParam<CATEGORIACONTAS>
            {
                Filter = r => r.CODIGOPAI == codCategoria && r.EXCLUIDAEM == null
            };
            // Deleted children do not block deletion.
            int qtdFilhas = Options.Unit.CategoriaConta.Count(filtroFilhas);
            if (qtdFilhas > 0)
            {
                // For example, a category "Aluguel" with 3 active children adds
                // CategoriaPossuiFilhos formatted with "Aluguel" and 3.
                list.Add(string.Format(CategoriaContaServiceRes.CategoriaPossuiFilhos, categoria.DESCRICAO, qtdFilhas));
            }

            EFFilterParam<CONTASPAGAR> filtroContas = new EFFilterParam<CONTASPAGAR>
            {
                Filter = r => r.CODIGOCATEGORIACONTAS == codCategoria && r.DATADELETE == null
            };
            // Payable accounts with DATADELETE set are not counted.
            int qtdContas = Options.Unit.ContaPagar.Count(filtroContas);
            if (qtdContas > 0)
            {
                list.Add(string.Format(CategoriaContaServiceRes.CategoriaPossuiContas, categoria.DESCRICAO, qtdContas));
            }

            return list;
        }

        public IExecutionResponse ValidarExclusao(int codCategoria)
        {
            try
            {
                // CriarResponse turns the collected messages into one execution response.
                return ValidarExclusaoInternal(codCategoria).CriarResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse Excluir(int codCategoria, ExclusaoCategoriaParam param)
        {
            try
            {
                // If any reason is found, nothing is changed and every reason is returned in
                // ErrorMessages under one summary message.
                List<string> list = ValidarExclusaoInternal(codCategoria);
                if (list.Count > 0)
                {
                    IExecutionResponse response = new ExecutionResponse(false, CategoriaContaServiceRes.NaoPermitidoExcluirCategoriaSelecionada);
                    response.ErrorMessages = list;
                    return response;
                }

                // The category is read again so that it can be changed and saved.
                CATEGORIACONTAS categoria = SelecionarValidacaoInternal(codCategoria);
                // The original description is kept for the log entry because the next lines rename
                // the category.
                string descricao = categoria.DESCRICAO;
                // The database server's clock is used for the deletion time, not the local
                // machine's clock.
                categoria.EXCLUIDAEM = Options.Unit.Db.ObterDataHoraServidor();
                // For example, "Aluguel" deleted on 5 March becomes "Aluguel-Excluída-05-03"
                // before LadoEsquerdo(50) is applied. The row stays in the table under the new
                // name.
                categoria.DESCRICAO = (categoria.DESCRICAO + "-Excluída-" + categoria.EXCLUIDAEM?.ToString("dd-MM")).LadoEsquerdo(50);
                Options.Unit.CategoriaConta.Modify(categoria);
                // The log entry takes its time from EXCLUIDAEM so that it matches the stored
                // deletion time.
                NovoLogParam model = new NovoLogParam
                {
                    Origem = "Categoria de Contas",
                    CodigoOrigem = categoria.CODIGO,
                    Descricao = $"Exclusão de '{descricao}'",
                    Momento = categoria.EXCLUIDAEM
                };
                // ThrowWhenFalse is called on the log result, so a failed log is not reported as a
                // successful deletion.
                srvLogGeral.Criar(model).ThrowWhenFalse();
                return new ExecutionResponse(success: true, PadraoRes.ExcluidoComSucesso);
            }
            catch (ResponseException ex)
            {
                // The response carried by the exception is logged and returned as it is.
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex2)
            {
                Logger?.WriteException(ex2);
                return new ExecutionResponse(ex2);
            }
        }

        public ListResponse<GrupoDREItem> ListarGrupoDRE()
        {
            try
            {
                // Reads directly from SrvCreator.Db instead of Options.Unit and sorts the groups
                // by ORDEM. There is no filter, so every group is listed.
                return new ListResponse<GrupoDREItem>
                    (
                        (from r in SrvCreator.Db.GRUPODRE.OrderBy((GRUPODRE r) => r.ORDEM)
                        select new GrupoDREItem
                        {
                            Codigo = r.CODIGO,
                            Descricao = r.DESCRICAO
                        }).ToList()
                    );
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<GrupoDREItem>(ex);
            }
        }

        public SingleResponse<CategoriaContaDto> Selecionar(int codCategoria)
        {
            try
            {
                // Unlike the list methods, this returns deleted categories too, because Find does
                // not check EXCLUIDAEM.
                CATEGORIACONTAS categoria = Options.Unit.CategoriaConta.Find(codCategoria);
                ServiceExtensions.ThrowIfNotFound(categoria, codCategoria);
                // CodigoGrupoDRE is included here, though the list items leave it out.
                return new SingleResponse<CategoriaContaDto>(new CategoriaContaDto
                {
                    Codigo = categoria.CODIGO,
                    Descricao = categoria.DESCRICAO,
                    CodigoPai = categoria.CODIGOPAI,
                    CodigoGrupoDRE = categoria.CODIGOGRUPODRE
                });
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<CategoriaContaDto>();
            }
            catch (Exception ex2)
            {
                Logger?.WriteException(ex2);
                return new SingleResponse<CategoriaContaDto>(ex2);
            }
        }

        public SingleResponse<int> Inserir(string descricao, string tipo, int? codigoPai, short? codigoGrupoDRE)
        {
            try
            {
                // Nothing is checked before insert: the type, parent and group are stored as
                // given. The list methods only read "R" and "P" types.
                CATEGORIACONTAS entity = new CATEGORIACONTAS
                {
                    DESCRICAO = descricao,
                    TIPO = tipo,
                    CODIGOPAI = codigoPai,
                    CODIGOGRUPODRE = codigoGrupoDRE
                };
                // The value returned by Add becomes the response result.
                return new SingleResponse<int>(Options.Unit.CategoriaConta.Add(entity));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Alterar(int codCategoria, string descricao, int? codigoPai, short? codigoGrupoDRE)
        {
            try
            {
                CATEGORIACONTAS categoria = Options.Unit.CategoriaConta.Find(codCategoria);
                // A missing category ends in the ResponseException handler below.
                ServiceExtensions.ThrowIfNotFound(categoria, codCategoria);
                categoria.DESCRICAO = descricao;
                categoria.CODIGOPAI = codigoPai;
                categoria.CODIGOGRUPODRE = codigoGrupoDRE;
                Options.Unit.CategoriaConta.Modify(categoria);
                // Only active direct children of the edited category are loaded, so grandchildren
                // are not touched.
                EFSelectParam<CATEGORIACONTAS> eFSelectParam = new EFSelectParam<CATEGORIACONTAS>
                {
                    Filter = r => r.CODIGOPAI == codCategoria && r.EXCLUIDAEM == null
                };
                List<CATEGORIACONTAS> list = Options.Unit.CategoriaConta.Select(eFSelectParam).ToList();
                // A null or zero parent makes the category top-level, and its DRE group is copied
                // to each active child. For example, setting category 10 to group 4 with no parent
                // gives its children 11 and 12 group 4 as well.
                if (!codigoPai.HasValue || codigoPai == 0)
                {
                    foreach (CATEGORIACONTAS item in list)
                    {
                        item.CODIGOGRUPODRE = codigoGrupoDRE;
                        Options.Unit.CategoriaConta.Modify(item);
                    }
                }
                else if (list.Count > 0)
                {
                    // With a real parent, the children are moved to that parent. For example,
                    // Alterar(10, ..., codigoPai: 5, ...) sets CODIGOPAI to 5 on children 11 and
                    // 12, and category 10 also sits under 5.
                    foreach (CATEGORIACONTAS item2 in list)
                    {
                        item2.CODIGOPAI = codigoPai;
                        Options.Unit.CategoriaConta.Modify(item2);
                    }
                }
                // A success response is returned after the category and any affected children have
                // been modified.
                return new ExecutionResponse(success: true, PadraoRes.SalvoComSucesso);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex2)
            {
                Logger?.WriteException(ex2);
                return new ExecutionResponse(ex2);
            }
        }
    }
}
