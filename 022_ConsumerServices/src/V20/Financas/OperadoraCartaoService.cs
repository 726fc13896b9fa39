/*
 * Manages card-operator records and returns each outcome wrapped in a response object rather than
 * throwing. The single-row methods work through SrvCreator.Db, while the selection list comes from
 * the payment-term rows given by Options.Unit for a payment form. Lookups, insert and update act
 * on the OPERADORACARTAO set directly, and deletion only marks rows with a DATADELETE timestamp.
 * Every public method catches all exceptions, logs them through the optional Logger and returns a
 * failed response.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.OperadoraCartaoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Each public method opens and closes its own try block, so the methods can be called in any
    /// order and share only the database context.
    /// </summary>
    public class OperadoraCartaoService : ServiceUnit, IOperadoraCartaoService
    {
        public ListResponse<KeyValuePair<int, string>> ListarSelecao(int codFormaPagto)
        {
            try
            {
                // Each matching payment-term row yields its operator, with no de-duplication, so
                // an operator linked to two rows appears twice in the list.
                var lista = Options.Unit.FormaPagamentoPrazo.ListarAtivasPorForma(codFormaPagto)
                                   .Select(r => r.OPERADORACARTAO)
                                   .OrderBy(r => r.NOME)
                                   .ToList();

                // Entries pair CODIGO with NOME, in name order, for use as selection options.
                var entries = new List<KeyValuePair<int, string>>();
                foreach (var item in lista)
                {
                    entries.Add(new KeyValuePair<int, string>(item.CODIGO, item.NOME));
                }

                return new ListResponse<KeyValuePair<int, string>>(entries);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Failures become a failed ListResponse, so callers must check the response
                // instead of catching.
                return new ListResponse<KeyValuePair<int, string>>(ex);
            }
        }

        public SingleResponse<OperadoraCartaoDto> Selecionar(int codigo)
        {
            try
            {
                // The key is stored as short, so the int argument is narrowed before Find.
                var entity = SrvCreator.Db.OPERADORACARTAO.Find((short)codigo);
                if (entity == null)
                {
                    // A missing key is thrown only to reach the catch below, which logs just the
                    // message rather than the full exception.
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                return new SingleResponse<OperadoraCartaoDto>(MapToDto(entity));
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<OperadoraCartaoDto>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<OperadoraCartaoDto>(ex);
            }
        }

        /// <summary>
        /// Returns the first undeleted operator with exactly this name whose code differs from
        /// codigoIgnorar. With nome "Visa" and codigoIgnorar 7, a row 7 named Visa is skipped and
        /// another undeleted Visa row is returned if one exists.
        /// </summary>
        public SingleResponse<OperadoraCartaoDto> BuscarPorNome(string nome, int codigoIgnorar)
        {
            try
            {
                var entity = SrvCreator.Db.OPERADORACARTAO
                    .FirstOrDefault(o => o.NOME == nome && o.CODIGO != (short)codigoIgnorar && o.DATADELETE == null);

                // A missing match is reported as a failed response and is not logged.
                return entity == null
                    ? new SingleResponse<OperadoraCartaoDto>(new Exception("Não encontrado"))
                    : new SingleResponse<OperadoraCartaoDto>(MapToDto(entity));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<OperadoraCartaoDto>(ex);
            }
        }

        public SingleResponse<int> Inserir(string nome, int codigoFiscal)
        {
            try
            {
                var entity = SrvCreator.Db.OPERADORACARTAO.Create();
                entity.NOME = nome;
                entity.CODIGOFISCAL = codigoFiscal;

                SrvCreator.Db.OPERADORACARTAO.Add(entity);
                SrvCreator.Db.SaveChanges();

                // CODIGO is read only after SaveChanges, so it holds the value the save left on
                // the entity.
                return new SingleResponse<int>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Alterar(int codigo, string nome, int codigoFiscal)
        {
            try
            {
                var entity = SrvCreator.Db.OPERADORACARTAO.Find((short)codigo);
                if (entity == null)
                {
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                entity.NOME = nome;
                entity.CODIGOFISCAL = codigoFiscal;

                // Find returns a tracked entity, so changing its properties and saving is enough
                // to update it, with no Add or Attach.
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

        public IExecutionResponse Excluir(int codigo)
        {
            try
            {
                // The linked payment-term rows are loaded with the operator so the loop below can
                // mark them and one SaveChanges writes everything.
                var entity = SrvCreator.Db.OPERADORACARTAO
                    .Include(o => o.FORMAPAGAMENTOPRAZO)
                    .FirstOrDefault(o => o.CODIGO == (short)codigo);

                if (entity == null)
                {
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                // The row stays in the table, but its name gets its code appended, so "Visa" with
                // code 7 becomes "Visa-7" and no longer carries the original name.
                entity.NOME = $"{entity.NOME}-{entity.CODIGO}";
                entity.DATADELETE = DateTime.Now;
                // Each linked payment-term row is marked deleted as well, so ListarSelecao's
                // source no longer sees this operator through these rows.
                foreach (var formaPrazo in entity.FORMAPAGAMENTOPRAZO)
                {
                    formaPrazo.DATADELETE = DateTime.Now;
                }
                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse(true, Resources.Services.PadraoRes.ExcluidoComSucesso);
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
        /// Copies only code, name and fiscal code; DATADELETE and related rows are not exposed.
        /// </summary>
        private static OperadoraCartaoDto MapToDto(OPERADORACARTAO source)
        {
            return new OperadoraCartaoDto
            {
                Codigo = source.CODIGO,
                Nome = source.NOME,
                CodigoFiscal = source.CODIGOFISCAL
            };
        }
    }
}
