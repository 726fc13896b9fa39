/*
 * Reads and writes the per-customer CRM rows (CRMCLIENTE) joined to their CLIENTE record, through
 * the shared Options.Unit repositories. The query methods build an EFSelectParam with
 * CriarSelParam, attach a filter expression, run it on the repository and map each entity with
 * MapperCliente. For segments, the filter comes from CriarFiltroSegmentoInternal, which reads the
 * segment's configuration rows. The write methods run their body inside a RetryExecutor, using the
 * retry detection and on-retry hooks from the base class. AtualizarMensagem, AtualizarPedido and
 * AtualizarEnvioMensagem create the CRM row on first use, keyed by the customer code. Every public
 * method turns exceptions into a logged error response instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.Abstractions.Services;
using Consumer.Abstractions.RetryPattern;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Logging;
using Consumer.Services.V20.Crm.Mappers;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Crm.Clientes;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Crm.Segmentos;
using Consumer.Abstractions.Data.Filters;
using CALVONO.Common.Extensions;
using Consumer.Abstractions.Data.V2;
using Consumer.Db.Firebird;
using Consumer.Resources.Services;
using Consumer.Common.RetryPattern;
using Consumer.Common.Db;
namespace Consumer.Services.V20.Crm
{
    public class CrmClienteService : ServiceUnit, ICrmClienteService
    {
        /// <summary>
        /// Builds the base query shared by every read in this class. It orders by CODIGO and
        /// eagerly loads CLIENTE, because the filters and the phone selection below read CLIENTE
        /// fields on each row.
        /// </summary>
        private static EFSelectParam<CRMCLIENTE> CriarSelParam()
        {
            EFSelectParam<CRMCLIENTE> selParam = new EFSelectParam<CRMCLIENTE>();
            selParam.Order = r => r.OrderBy(s => s.CODIGO);
            selParam.SelectOptions.Includes.Add(r => r.CLIENTE);// Para retornar o telefone principal ou celular
            return selParam;
        }

        /// <summary>
        /// Builds a predicate from fixed base conditions plus one extra condition for each usable
        /// config row of the segment. Conditions are combined with And, so each added row can only
        /// narrow the result. Rows with an unparseable OPERADOR, an unknown PARAMETRO, or an
        /// operator other than the two handled here add nothing.
        /// </summary>
        private Expression<Func<CRMCLIENTE, bool>> CriarFiltroSegmentoInternal(
            short codSegmento)
        {
            // The base conditions apply to every segment: messaging not blocked, customer not
            // deleted, and at least one non-empty phone (main or mobile).
            Expression<Func<CRMCLIENTE, bool>> filtro = r =>
                r.BLOQUEIOMENSAGEMEM == null
                && r.CLIENTE.DATADELETE == null
                && ((r.CLIENTE.FONEPRINCIPAL != null && r.CLIENTE.FONEPRINCIPAL != "") || (r.CLIENTE.FONECELULAR != null && r.CLIENTE.FONECELULAR != ""));

            var configs = Options.Unit.CrmSegmentoConfig.SelecionarPorSegmento(codSegmento);
            foreach (var config in configs)
            {
                FilterOperators op;
                // OPERADOR is matched by enum name. A row whose text does not parse is skipped
                // entirely rather than failing the whole query.
                if (Enum.TryParse<FilterOperators>(config.OPERADOR, out op))
                {
                    // A VALOR that is non-numeric or null becomes 0. For the day-based parameters
                    // that puts the cut-off at the current moment.
                    var valor = CALVONO.Common.Helper.ToInt32OrNull(config.VALOR).GetValueOrDefault();
                    if (config.PARAMETRO == CrmSegmentoVariaveis.DiasUltimoPedido)
                    {
                        // Example: VALOR 30 gives a cut-off 30 days before now. SmallerThanEquals
                        // then keeps customers whose last order is on or before that point. It
                        // also keeps customers who never ordered, because the null check is
                        // included.
                        var data = DateTime.Now.AddDays(valor * -1);
                        if (op == FilterOperators.SmallerThanEquals)
                        {
                            // The date is captured into a local first so that the expression
                            // compares against one fixed value, not against a fresh clock read.
                            filtro = filtro.And(r => r.ULTIMOPEDIDOEM <= data || r.ULTIMOPEDIDOEM == null);
                        }
                        else if (op == FilterOperators.GreaterThanEquals)
                        {
                            filtro = filtro.And(r => r.ULTIMOPEDIDOEM >= data);
                        }
                    }
                    else if (config.PARAMETRO == CrmSegmentoVariaveis.ValorTicketMedio)
                    {
                        if (op == FilterOperators.SmallerThanEquals)
                        {
                            filtro = filtro.And(r => r.VALORTICKETMEDIO >= valor);
                        }
                        else if (op == FilterOperators.GreaterThanEquals)
                        {
                            filtro = filtro.And(r => r.VALORTICKETMEDIO <= valor);
                        }
                    }
                    else if (config.PARAMETRO == CrmSegmentoVariaveis.QuantidadePedidos)
                    {
                        if (op == FilterOperators.SmallerThanEquals)
                        {
                            filtro = filtro.And(r => r.QUANTIDADEPEDIDO >= valor);
                        }
                        else if (op == FilterOperators.GreaterThanEquals)
                        {
                            filtro = filtro.And(r => r.QUANTIDADEPEDIDO <= valor);
                        }
                    }
                    else if (config.PARAMETRO == CrmSegmentoVariaveis.MediaDiasEntrePedidos)
                    {
                        if (op == FilterOperators.SmallerThanEquals)
                        {
                            filtro = filtro.And(r => r.MEDIADIASENTREPEDIDO >= valor);
                        }
                        else if (op == FilterOperators.GreaterThanEquals)
                        {
                            filtro = filtro.And(r => r.MEDIADIASENTREPEDIDO <= valor);
                        }
                    }
                    else if (config.PARAMETRO == CrmSegmentoVariaveis.CadastroUltimosDias)
                    {
                        // Example: VALOR 7 puts dataLimite 7 days back. GreaterThanEquals then
                        // keeps customers whose CLIENTE.DATAINSERT falls within the last 7 days,
                        // and SmallerThanEquals keeps those registered earlier.
                        var dataLimite = DateTime.Now.AddDays(-Convert.ToInt32(valor));
                        if (op == FilterOperators.SmallerThanEquals)
                        {
                            filtro = filtro.And(r => r.CLIENTE.DATAINSERT <= dataLimite);
                        }
                        else if (op == FilterOperators.GreaterThanEquals)
                        {
                            filtro = filtro.And(r => r.CLIENTE.DATAINSERT >= dataLimite);
                        }
                    }
                }
            }

            return filtro;
        }

        private string RetonarTelefoneCelular(string? fonePrincipal,
            string? foneCelular)
        {
            string? telefone = null;
            if (fonePrincipal.ValidarCelular())
            {
                telefone = fonePrincipal;
            }
            else if (foneCelular.ValidarCelular())
            {
                telefone = foneCelular;
            }

            return telefone;
        }

        /// <summary>
        /// Lists the customers of one segment, sorted by customer name. Each result carries a
        /// single phone number in Telefone.
        /// </summary>
        public ListResponse<CrmClienteModel> Pesquisar(
            PesquisaClienteCrmParam param)
        {
            try
            {
                var selParam = CriarSelParam();
                // The segment filter replaces any filter, so the base conditions (not blocked, not
                // deleted, has a phone) come only from CriarFiltroSegmentoInternal.
                selParam.Filter = CriarFiltroSegmentoInternal(param.CodigoSegmento);
                // This replaces the CODIGO ordering from CriarSelParam. CODIGO is kept as a
                // tiebreaker so customers with the same name come out in a stable order.
                selParam.Order = r => r.OrderBy(s => s.CLIENTE.NOME)
                    .ThenBy(s => s.CODIGO);
                
                var list = Options.Unit.CrmCliente.Select(selParam);
                var listFinal = new List<CrmClienteModel>();
                foreach (var item in list)
                {
                    // The mobile number is preferred. Example: FONECELULAR empty and FONEPRINCIPAL
                    // set gives the main number.
                    var telefone = !String.IsNullOrEmpty(item.CLIENTE.FONECELULAR) ? item.CLIENTE.FONECELULAR : item.CLIENTE.FONEPRINCIPAL;
                    // A row is dropped only when no phone string exists at all. Since the filter
                    // already requires one non-empty phone, this mainly guards rows the filter let
                    // through.
                    if (telefone != null)
                    {
                        var model = MapperCliente.Map(item);
                        model.Telefone = telefone;

                        listFinal.Add(model);
                    }
                }

                return new ListResponse<CrmClienteModel>(listFinal);
            }
            catch (ResponseException ex)
            {
                // ResponseException already carries a ready response, which is converted to the
                // list type so the caller sees the original error. Other exceptions are wrapped
                // generically below.
                Logger?.WriteException(ex);
                return ex.Response.ToListResponse<CrmClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CrmClienteModel>(ex);
            }
        }

        /// <summary>
        /// Lists customers who received a message inside the interval but have not ordered since
        /// its start. Blocked and deleted customers are excluded.
        /// </summary>
        public ListResponse<CrmClienteModel> PesquisarMensagensSemPedido(
            Intervalo<DateTime> intervalo)
        {
            try
            {
                var selParam = CriarSelParam();
                // The interval is open at Inicio and closed at Termino. Back-to-back windows, such
                // as one ending at T and the next starting at T, therefore never count the same
                // message twice. A customer with no order at all also qualifies.
                selParam.Filter = r => r.BLOQUEIOMENSAGEMEM == null
                                       && r.CLIENTE.DATADELETE == null
                                       && r.ULTIMAMENSAGEMEM > intervalo.Inicio
                                       && r.ULTIMAMENSAGEMEM <= intervalo.Termino
                                       && (r.ULTIMOPEDIDOEM < intervalo.Inicio || r.ULTIMOPEDIDOEM == null);
                var list = Options.Unit.CrmCliente.Select(selParam);

                var listFinal = new List<CrmClienteModel>();
                foreach (var item in list)
                {
                    var model = MapperCliente.Map(item);
                    listFinal.Add(model);
                }

                return new ListResponse<CrmClienteModel>(listFinal);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToListResponse<CrmClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CrmClienteModel>(ex);
            }
        }

        /// <summary>
        /// Lists customers whose last order falls in the interval, with the same open-start,
        /// closed-end boundaries. Unlike the message query, this filter does not exclude deleted
        /// customers.
        /// </summary>
        public ListResponse<CrmClienteModel> PesquisarPedidosFinalizados(
            Intervalo<DateTime> intervalo)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Filter = r => r.BLOQUEIOMENSAGEMEM == null
                                       && r.ULTIMOPEDIDOEM > intervalo.Inicio
                                       && r.ULTIMOPEDIDOEM <= intervalo.Termino;
                var list = Options.Unit.CrmCliente.Select(selParam);

                var listFinal = new List<CrmClienteModel>();
                foreach (var item in list)
                {
                    var model = MapperCliente.Map(item);
                    listFinal.Add(model);
                }

                return new ListResponse<CrmClienteModel>(listFinal);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToListResponse<CrmClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<CrmClienteModel>(ex);
            }
        }

        /// <summary>
        /// Counts the rows matched by the same segment filter Pesquisar uses. The enum value is
        /// cast to short because that is the type of the segment code in the config lookup.
        /// </summary>
        public SingleResponse<int?> ContarPorSegmento(
            CrmSegmentos segmento)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Filter = CriarFiltroSegmentoInternal((short)segmento);

                // The count runs as a repository Count over the filter, without loading or mapping
                // any rows.
                var count = (int?)Options.Unit.CrmCliente.Count(selParam);
                return new SingleResponse<int?>(count);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// Looks up the CRM row before a write. If it is not found, the connection is refreshed and
        /// the lookup is repeated once. Callers treat a null result as "row does not exist" and
        /// insert one with this key, so the second lookup is the last check before an insert.
        /// </summary>
        private CRMCLIENTE? LocalizarClienteParaGravacao(int codigo)
        {
            var entity = Options.Unit.CrmCliente.Find(codigo);
            if (entity == null)
            {
                Options.RefreshConnection();
                entity = Options.Unit.CrmCliente.Find(codigo);//Tenta de novo para garantir
            }

            return entity;
        }

        /// <summary>
        /// Returns the mapped DTO, or a successful response with a null DTO when no row has that
        /// code.
        /// </summary>
        public SingleResponse<CrmClienteDto?> Selecionar(int codCliente)
        {
            try
            {
                CrmClienteDto? dto = null;
                var entity = Options.Unit.CrmCliente.Find(codCliente);
                if (entity != null)
                {
                    dto = MapperCliente.MapDto(entity);
                }

                return new SingleResponse<CrmClienteDto?>(dto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<CrmClienteDto?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CrmClienteDto?>(ex);
            }
        }

        /// <summary>
        /// Inserts or updates a CRM row from the DTO and returns its code. Every failure, including
        /// validation, ends in the generic catch below, so the caller only sees
        /// PadraoRes.ErroAoSalvar and the detail goes to the log.
        /// </summary>
        public SingleResponse<int?> Salvar(CrmClienteDto dto)
        {
            try
            {
                // The same retry setup appears in each write method: FixedStrategy built with 2
                // and a 5-second interval, plus the base class detection strategy. A labelled
                // on-retry callback identifies the operation.
                var retrySettings = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectStrategy = CriarDeteccaoRetry();
                return new RetryExecutor(Logger).Execute(
                    retrySettings, detectStrategy, () =>
                {
                    // Validation runs inside the retried body. Whether a validation exception
                    // triggers a retry depends on the detection strategy.
                    dto.GetValidationResponse().ThrowWhenFalse();
                
                    int? codCliente = null;
                
                    CRMCLIENTE? entity;
                    // Existing rows are loaded with the extra true argument to Find. New rows
                    // start as an empty entity that the mapper fills in.
                    if (!dto.Novo)
                    {
                        entity = Options.Unit.CrmCliente.Find(dto.Codigo, true);
                    }
                    else
                    {
                        entity = new CRMCLIENTE();
                    }
                    
                    MapperCliente.Map(dto, entity);
                    // The entity is validated after mapping, so rules that depend on the mapped
                    // entity values are checked as well as the DTO rules.
                    entity.GetValidationResponse().ThrowWhenFalse();
                
                    if (dto.Novo)
                    {
                        // For new rows the code comes from Add's return value. For updates it is
                        // the entity's existing CODIGO.
                        codCliente = Options.Unit.CrmCliente.Add(entity);
                    }
                    else
                    {
                        Options.Unit.CrmCliente.Modify(entity);
                        codCliente = entity.CODIGO;
                    }
                
                    return new SingleResponse<int?>(codCliente);
                }, CriarOnRetryGravacao("Salvar"));                
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(false, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Deletes the CRM row for a customer. A missing row raises RuleValidationException inside
        /// the retried body, and like any failure it ends as an ErroAoSalvar response.
        /// </summary>
        public IExecutionResponse Excluir(int codCliente)
        {
            try
            {
                var retrySettings = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectStrategy = CriarDeteccaoRetry();
                return new RetryExecutor(Logger).Execute(
                    retrySettings, detectStrategy, () =>
                    {
                        var entity = Options.Unit.CrmCliente.Find(codCliente, true);
                        if (entity == null)
                        {
                            throw new RuleValidationException(
                                String.Format(PadraoRes.NaoLocalizado,
                                    codCliente));
                        }

                        // Remove returns the affected row count, which is only logged.
                        var qtd = Options.Unit.CrmCliente.Remove(codCliente);
                        Logger?.WriteInfo($"Excluído registro de CRM do cliente {codCliente}. Qtd registros afetados: {qtd}.");
                        return new ExecutionResponse();
                    }, CriarOnRetryGravacao("Excluir"));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(false, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Records that a message was sent to the customer, creating the CRM row if there is none
        /// yet.
        /// </summary>
        public IExecutionResponse AtualizarMensagem(int codCliente,
            InfoCrmNovaMensagem fila)
        {
            try
            {
                var retrySettings = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectStrategy = CriarDeteccaoRetry();
                return new RetryExecutor(Logger).Execute(
                    retrySettings, detectStrategy, () =>
                    {
                        bool novo = false;
                        // The lookup with refresh keeps the insert path below from being taken
                        // only because the first read missed an existing row.
                        var entity = LocalizarClienteParaGravacao(codCliente);
                        if (entity == null)
                        {
                            novo = true;
                            entity = new CRMCLIENTE
                            {
                                CODIGO = codCliente
                            };
                        }

                        // The update timestamp comes from the database command unit, not from
                        // DateTime.Now.
                        entity.ATUALIZADOEM = Options.CmdUnit.DbCmd.ObterDataHora();
                        // ULTIMAMENSAGEMEM only moves forward. Example: if the stored value is
                        // later than fila.EnviadaEm, such as a message processed out of order, the
                        // stored value is kept and only ATUALIZADOEM changes.
                        if (!entity.ULTIMAMENSAGEMEM.HasValue ||
                            entity.ULTIMAMENSAGEMEM.GetValueOrDefault() <
                            fila.EnviadaEm)
                        {
                            entity.ULTIMAMENSAGEMEM = fila.EnviadaEm;
                        }

                        // The novo flag set during the lookup decides between Add and Modify, so a
                        // row created here is inserted exactly once per attempt.
                        if (novo)
                        {
                            Options.Unit.CrmCliente.Add(entity);
                        }
                        else
                        {
                            Options.Unit.CrmCliente.Modify(entity);
                        }

                        return new ExecutionResponse();
                    }, CriarOnRetryGravacao("AtualizarMensagem"));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(false, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Records an order against the CRM row of the order's contact customer, creating the row
        /// if needed.
        /// </summary>
        public IExecutionResponse AtualizarPedido(InfoCrmNovoPedido fila)
        {
            try
            {
                // The order is read once, outside the retried body, so a retry reuses the same
                // order data. A missing order throws DBKeyNotFoundException, which the outer catch
                // turns into ErroAoSalvar.
                var pedido = Options.Unit.Pedido.Find(fila.CodigoPedido);
                if (pedido == null)
                {
                    throw new DBKeyNotFoundException(fila.CodigoPedido);
                }
                
                // An order without a contact customer is reported as a successful response
                // carrying a message, not as an error, and nothing is written.
                if (!pedido.CODIGOCONTATOCLIENTE.HasValue)
                {
                    return new ExecutionResponse(
                        true,
                        $"Pedido {pedido.CODIGO} não possui cliente.");
                }

                var retrySettings =new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectStrategy= CriarDeteccaoRetry();
                return new RetryExecutor(Logger).Execute(
                    retrySettings, detectStrategy, () =>
                    {
                        bool novo = false;
                        // The CRM row key is the order's CODIGOCONTATOCLIENTE, the same code the
                        // customer-based methods use.
                        var entity = LocalizarClienteParaGravacao(
                            pedido.CODIGOCONTATOCLIENTE.Value);
                        if (entity == null)
                        {
                            novo = true;
                            entity = new CRMCLIENTE
                            {
                                CODIGO = pedido.CODIGOCONTATOCLIENTE.Value
                            };
                        }
                        
                        entity.ATUALIZADOEM = Options.CmdUnit.DbCmd.ObterDataHora();
                        // Like the message timestamp, ULTIMOPEDIDOEM only advances. An older
                        // order's DATAABERTURA never overwrites a later one already stored.
                        if (!entity.ULTIMOPEDIDOEM.HasValue ||
                            entity.ULTIMOPEDIDOEM.GetValueOrDefault() < pedido.DATAABERTURA)
                        {
                            entity.ULTIMOPEDIDOEM = pedido.DATAABERTURA;
                        }

                        if (novo)
                        {
                            Options.Unit.CrmCliente.Add(entity);
                        }
                        else
                        {
                            Options.Unit.CrmCliente.Modify(entity);
                        }

                        return new ExecutionResponse();
                    }, CriarOnRetryGravacao("AtualizarPedido"));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(false, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Blocks or unblocks messaging for a customer, creating the CRM row if needed.
        /// </summary>
        public IExecutionResponse AtualizarEnvioMensagem(int codCliente,
            bool permitir)
        {
            try
            {
                var retrySettings = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectStrategy = CriarDeteccaoRetry();
                return new RetryExecutor(Logger).Execute(
                    retrySettings, detectStrategy, () =>
                    {
                        bool novo = false;
                        var entity = LocalizarClienteParaGravacao(codCliente);
                        if (entity == null)
                        {
                            novo = true;
                            entity = new CRMCLIENTE
                            {
                                CODIGO = codCliente
                            };
                        }

                        // Blocking stores the current database time, and permitting clears it.
                        // Every listing query in this class requires BLOQUEIOMENSAGEMEM to be
                        // null, so a blocked customer drops out of all of them.
                        if (!permitir)
                        {
                            entity.BLOQUEIOMENSAGEMEM = Options.CmdUnit.DbCmd.ObterDataHora();
                        }
                        else
                        {
                            entity.BLOQUEIOMENSAGEMEM = null;
                        }

                        if (novo)
                        {
                            Options.Unit.CrmCliente.Add(entity);
                        }
                        else
                        {
                            Options.Unit.CrmCliente.Modify(entity);
                        }

                        return new ExecutionResponse();
                    }, CriarOnRetryGravacao("AtualizarEnvioMensagem"));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(false, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Returns true when the customer has no CRM row or the row has no block timestamp. It
        /// returns false only when a block timestamp is stored.
        /// </summary>
        public SingleResponse<bool?> PermiteEnviarMensagem(int codCliente)
        {
            try
            {
                var permitir = false;
                var entity = Options.Unit.CrmCliente.Find(codCliente);
                // A customer never seen by CRM is allowed by default, which matches
                // AtualizarEnvioMensagem creating rows unblocked unless told otherwise.
                if (entity == null || !entity.BLOQUEIOMENSAGEMEM.HasValue)
                {
                    permitir = true;
                }

                return new SingleResponse<bool?>(permitir);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool?>(ex, PadraoRes.ErroAoSalvar);
            }
        }
    }
}
