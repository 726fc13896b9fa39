/*
 * Lists, reads, searches, creates and updates observations and their links to ETIQUETAS records
 * through the context at SrvCreator.Db. Every public method catches exceptions and returns failure
 * inside the response object instead of throwing, logging through the inherited Logger when one is
 * set. Writes change tracked entities and persist them with one SaveChanges at the end.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ObservacaoModels;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Data.Entity;
using System.Linq;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public class ObservacaoService : ServiceUnit, IObservacaoService
    {
        public ListResponse<EtiquetaListagemItem> ListarEtiquetas()
        {
            try
            {
                // Filtering, ordering by ORDEM and the projection all run in the database query;
                // only non-deleted rows of TIPO "P" come back.
                var listagem = SrvCreator.Db.ETIQUETAS
                    .Where(e => e.TIPO == "P" && e.DATADELETE == null)
                    .OrderBy(e => e.ORDEM)
                    .Select(e => new EtiquetaListagemItem
                    {
                        Codigo = e.CODIGO,
                        Descricao = e.DESCRICAO
                    })
                    .ToList();
                return new ListResponse<EtiquetaListagemItem>(listagem);
            }
            catch (Exception ex)
            {
                // The null-conditional call skips logging when no logger is set; the exception is
                // still returned in the response.
                Logger?.WriteException(ex);
                return new ListResponse<EtiquetaListagemItem>(ex);
            }
        }

        public SingleResponse<ObservacaoDto> Selecionar(int codigo)
        {
            try
            {
                // Include loads the linked ETIQUETAS in the same query so MapToDto can read their
                // codes.
                OBSERVACOES obs = SrvCreator.Db.OBSERVACOES
                    .Include(o => o.ETIQUETAS)
                    .FirstOrDefault(o => o.CODIGO == codigo);

                if (obs == null)
                {
                    // Thrown only to reach the dedicated catch below, which logs just the message
                    // rather than the full exception.
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                return new SingleResponse<ObservacaoDto>(MapToDto(obs));
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<ObservacaoDto>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ObservacaoDto>(ex);
            }
        }

        public SingleResponse<ObservacaoDto> BuscarPorDescricao(string descricao)
        {
            try
            {
                // Both sides are upper-cased so the match ignores case, e.g. "sem cebola" matches
                // a stored "Sem Cebola"; a null descricao throws here and reaches the general
                // catch.
                string descricaoUpper = descricao.ToUpper();
                OBSERVACOES obs = SrvCreator.Db.OBSERVACOES
                    .Include(o => o.ETIQUETAS)
                    .FirstOrDefault(o => o.DESCRICAO.ToUpper() == descricaoUpper);

                if (obs == null)
                {
                    // A missing match returns a failed response without logging, unlike
                    // Selecionar, which logs a not-found key.
                    return new SingleResponse<ObservacaoDto>(new Exception("Não encontrado"));
                }

                return new SingleResponse<ObservacaoDto>(MapToDto(obs));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ObservacaoDto>(ex);
            }
        }

        public SingleResponse<int> Inserir(string descricao, int[] codigosEtiqueta)
        {
            try
            {
                OBSERVACOES obs = SrvCreator.Db.OBSERVACOES.Create();
                obs.DESCRICAO = descricao;
                SrvCreator.Db.OBSERVACOES.Add(obs);

                if (codigosEtiqueta != null)
                {
                    foreach (int codEtiq in codigosEtiqueta)
                    {
                        // Find returns null for an unknown code, so invalid label codes are
                        // skipped silently rather than failing the insert.
                        ETIQUETAS et = SrvCreator.Db.ETIQUETAS.Find(codEtiq);
                        if (et != null)
                        {
                            obs.ETIQUETAS.Add(et);
                        }
                    }
                }

                SrvCreator.Db.SaveChanges();
                // CODIGO is read after SaveChanges so that a key assigned by the store on insert
                // is the one returned.
                return new SingleResponse<int>(obs.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Alterar(int codigo, string descricao, int[] codigosEtiqueta)
        {
            try
            {
                // ETIQUETAS is included so the current links are loaded before Clear below
                // replaces them.
                OBSERVACOES obs = SrvCreator.Db.OBSERVACOES
                    .Include(o => o.ETIQUETAS)
                    .FirstOrDefault(o => o.CODIGO == codigo);

                if (obs == null)
                {
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                obs.DESCRICAO = descricao;

                // Clearing, then re-adding makes codigosEtiqueta the complete new set. For
                // example, [3, 9] on an observation linked to [3, 5] ends with links 3 and 9, and
                // null or an empty array leaves no links.
                obs.ETIQUETAS.Clear();

                if (codigosEtiqueta != null)
                {
                    foreach (int codEtiq in codigosEtiqueta)
                    {
                        ETIQUETAS et = SrvCreator.Db.ETIQUETAS.Find(codEtiq);
                        if (et != null)
                        {
                            obs.ETIQUETAS.Add(et);
                        }
                    }
                }

                SrvCreator.Db.SaveChanges();
                return new ExecutionResponse(true, Resources.Services.PadraoRes.SalvoComSucesso);
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// A null ETIQUETAS collection maps to an empty code array, so CodigosEtiqueta is never
        /// null.
        /// </summary>
        private static ObservacaoDto MapToDto(OBSERVACOES source)
        {
            return new ObservacaoDto
            {
                Codigo = source.CODIGO,
                Descricao = source.DESCRICAO,
                CodigosEtiqueta = source.ETIQUETAS != null
                    ? source.ETIQUETAS.Select(e => e.CODIGO).ToArray()
                    : new int[0]
            };
        }
    }
}
