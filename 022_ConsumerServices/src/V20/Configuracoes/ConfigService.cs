/*
 * Updates single fields of the CONFIG table through a short-lived ConsumerContext built from the
 * connection string in Options, and one flag through the command unit. Each entity setter takes
 * the first CONFIG row and throws DBKeyNotFoundException when the table has none. It then sets one
 * column, validates the entity and calls SaveChanges; the using block disposes the context either
 * way. Every exception, including the missing-row and validation ones, is logged and returned as
 * an ErroAoSalvar response.
 */
using System;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using CALVONO.Consumer.Data.Context;
using Consumer.Utils.Extensions.Responses;
using Consumer.Common.Db;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Configuracoes
{
    public class ConfigService : ServiceUnit, IConfigService
    {

        public IExecutionResponse SalvarToken65(string valor)
        {
            try
            {
                using (ConsumerContext ctx = new(Options.DbSettings.ConnectionString))
                {
                    // The query has no filter or ordering; with one CONFIG row it is that row, and
                    // with several it is whichever row the database returns first.
                    var config = System.Linq.Queryable.FirstOrDefault(ctx.CONFIG);
                    if (config == null)
                    {
                        throw new DBKeyNotFoundException();
                    }

                    config.TOKEN65 = valor;

                    // Validation throws before SaveChanges, so an invalid value leaves the stored
                    // row unchanged.
                    config.GetValidationResponse().ThrowWhenFalse();

                    ctx.SaveChanges();
                }
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Salvar");
                // Only this setter also logs the incoming value, which identifies which token
                // failed to save.
                Logger?.WriteInfo($"Identificador: '{valor}'");
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
        }


        public IExecutionResponse SalvarClienteGestor(int? codClienteGestor)
        {
            try
            {
                using (ConsumerContext ctx = new(Options.DbSettings.ConnectionString))
                {
                    var config = System.Linq.Queryable.FirstOrDefault(ctx.CONFIG);
                    if (config == null)
                    {
                        throw new DBKeyNotFoundException();
                    }

                    // A null argument is written to the column as null, subject to the entity's
                    // validation.
                    config.CODIGOCLIENTEGESTOR = codClienteGestor;

                    config.GetValidationResponse().ThrowWhenFalse();

                    ctx.SaveChanges();
                }
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Salvar");
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
        }

        public IExecutionResponse SalvarComputadorGestor(int? codCompGestor)
        {
            try
            {
                using (ConsumerContext ctx = new(Options.DbSettings.ConnectionString))
                {
                    var config = System.Linq.Queryable.FirstOrDefault(ctx.CONFIG);
                    if (config == null)
                    {
                        throw new DBKeyNotFoundException();
                    }

                    // Same as the client setter: a null argument is stored as null if validation
                    // accepts it.
                    config.CODIGOCOMPUTADORGESTOR = codCompGestor;

                    config.GetValidationResponse().ThrowWhenFalse();

                    ctx.SaveChanges();
                }
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Salvar");
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
        }

        public IExecutionResponse SalvarImportarProduto(bool valor)
        {
            try
            {
                // Unlike the other setters, this one goes through Options.CmdUnit instead of a
                // ConsumerContext, so this method performs no CONFIG row lookup or validation of
                // its own.
                Options.CmdUnit.ConfigCmd.ImportarProdutos(valor);
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Salvar");
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
        }
    }
}
