/*
 * Lists, looks up, inserts, edits and soft-deletes client-origin records through the shared unit
 * of work in Options.Unit.ClienteOrigem, mapping rows to models with MapperClienteOrigem. Every
 * public method catches its own exceptions, logs them through the optional Logger and returns them
 * inside a response object instead of throwing. Alterar and Excluir both find the row first,
 * refuse rows that have a CODIGOSISTEMA value, and only then change fields and call Modify.
 * Excluir keeps the row and sets DATADELETE, which is what Listar filters on.
 */
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Credenciais.ClienteOrigemModels;
using Consumer.Services.V20.Credenciais.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;

namespace Consumer.Services.V20.Credenciais
{
    public class ClienteOrigemService : ServiceUnit, IClienteOrigemService
    {
        /// <summary>
        /// Alterar and Excluir return this as the failure message when the row has CODIGOSISTEMA
        /// set.
        /// </summary>
        private const string MENSAGEM_ORIGEM_DO_SISTEMA = "Esta origem é padrão do sistema e não pode ser alterada ou excluída.";

        public ListResponse<ClienteOrigemModel> Listar()
        {
            try
            {
                // Only rows without DATADELETE are listed, so origins removed by Excluir drop out
                // of the list; the rest are sorted by CODIGO.
                var select = new EFSelectParam<CLIENTEORIGEM>
                {
                    Filter = r => r.DATADELETE == null,
                    Order = r => r.OrderBy(c => c.CODIGO)
                };

                return new ListResponse<ClienteOrigemModel>(Options.Unit.ClienteOrigem.Select(select, MapperClienteOrigem.Map));
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, so it is logged as that response
                // and converted to a list response rather than wrapped as a generic exception.
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToListResponse<ClienteOrigemModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ListResponse<ClienteOrigemModel>(ex);
            }
        }

        public SingleResponse<ClienteOrigemModel> Selecionar(int codigo)
        {
            try
            {
                // Find does not apply the DATADELETE filter, so a soft-deleted origin can still be
                // selected by its code.
                CLIENTEORIGEM row = Options.Unit.ClienteOrigem.Find(codigo);

                // A missing key becomes a DBKeyNotFoundException, so only its message is logged as
                // an error instead of the whole exception.
                if (row == null)
                    throw new DBKeyNotFoundException(codigo.ToString());

                return new SingleResponse<ClienteOrigemModel>(MapperClienteOrigem.Map(row));
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);

                return new SingleResponse<ClienteOrigemModel>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ClienteOrigemModel>(ex);
            }
        }

        public SingleResponse<int> Inserir(string descricao)
        {
            try
            {
                var row = new CLIENTEORIGEM
                {
                    DESCRICAO = descricao
                };

                // The int that Add returns is passed back as the response value.
                return new SingleResponse<int>(Options.Unit.ClienteOrigem.Add(row));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Alterar(int codigo, string descricao)
        {
            try
            {
                var row = Options.Unit.ClienteOrigem.Find(codigo);

                if (row == null)
                    throw new DBKeyNotFoundException(codigo.ToString());

                // This check runs before any field is changed, so a system-default origin is never
                // modified. The refusal comes back as an unsuccessful response, not an exception.
                if (row.CODIGOSISTEMA != null)
                    return new ExecutionResponse(false, MENSAGEM_ORIGEM_DO_SISTEMA);

                row.DESCRICAO = descricao;

                Options.Unit.ClienteOrigem.Modify(row);

                return new ExecutionResponse(true);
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
                var row = Options.Unit.ClienteOrigem.Find(codigo);

                if (row == null)
                    throw new DBKeyNotFoundException(codigo.ToString());

                if (row.CODIGOSISTEMA != null)
                    return new ExecutionResponse(false, MENSAGEM_ORIGEM_DO_SISTEMA);

                // For example, "Loja" becomes "* Excluído * Loja". Find still returns deleted
                // rows, so excluding the same code again adds the prefix a second time.
                row.DESCRICAO = "* Excluído * " + row.DESCRICAO;
                // DateTime.Today keeps only the date, so the time of deletion is not recorded.
                row.DATADELETE = DateTime.Today;

                Options.Unit.ClienteOrigem.Modify(row);

                return new ExecutionResponse(true);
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
    }
}
