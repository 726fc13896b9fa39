/*
 * Manages order print jobs stored as PEDIDOIMPRESSAO rows as they move between situations:
 * creating them, authorizing not-started ones, listing authorized non-manual ones for printing,
 * and marking single jobs completed or cancelled. Every method goes through the shared
 * Options.Unit.PedidoImpressao repository. Timestamps come from the database server clock. A job
 * counts as pending while NaoIniciado or Autorizado, and creation skips any order, type and origin
 * that already has a pending job. Creating a manual job also cancels the pending automatic jobs of
 * that type. Public methods wrap the private helpers in try/catch, log failures, and return them
 * as responses instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using System.Linq.Expressions;
using CALVONO.Common.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Responses;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Options, Logger and DbErrorHandler are not declared in this class and come from the
    /// ServiceUnit base.
    /// </summary>
    public class PedidoImpressaoService : ServiceUnit, IPedidoImpressaoService
    {
        /// <summary>
        /// Builds the message for a job that already exists and logs it at info level. Criar
        /// returns it as the message of a successful response, while CriarCombinada only logs it.
        /// </summary>
        private string RegistrarImpressaoExistente(int codPedido, TiposImpressao tipo, OrigensImpressao origem)
        {
            string msg = $"Pedido {codPedido} possui impressão do tipo {tipo.ToString()} com origem {origem.ToString()}.";

            Logger?.WriteInfo(msg);

            return msg;
        }

        /// <summary>
        /// True when the order already has a job of this type and origin that is still NaoIniciado
        /// or Autorizado. Concluido or Cancelado jobs don't count, so a new job can be created once
        /// the previous one has finished or been cancelled.
        /// </summary>
        private bool VerificarImpressaoPendenteInternal(int codPedido, short codTipo, short codOrigem)
        {
            // These are the two situations that count as still pending; CancelarAutomaticoInternal
            // uses the same pair.
            var situacoes = new short[] { (short)SituacoesImpressao.NaoIniciado, (short)SituacoesImpressao.Autorizado };

            var filter = new EFFilterParam<PEDIDOIMPRESSAO>()
            {
                Filter = r => r.CODIGOPEDIDO == codPedido &&
                              r.CODIGOTIPOIMPRESSAO == codTipo &&
                              r.CODIGOORIGEMIMPRESSAO == codOrigem &&
                              situacoes.Contains(r.CODIGOSITUACAOIMPRESSAO)
            };

            // Only existence is asked, so no rows are loaded.
            return Options.Unit.PedidoImpressao.Exists(filter);
        }

        /// <summary>
        /// Returns at most qtd authorized jobs whose origin code is not 1, oldest authorization
        /// first. NaoIniciado jobs never appear, so a job shows here only after Autorizar or
        /// AutorizarSequencia, or when it is created directly as Autorizado.
        /// </summary>
        public CommonObjects.Responses.ListResponse<ImpressaoPedidoModel> ListarPendentes(int qtd)
        {
            CommonObjects.Responses.ListResponse<ImpressaoPedidoModel> response;

            var result = new List<ImpressaoPedidoModel>();

            try
            {
                // This ordering decides print order. For example, two jobs authorized at the same
                // instant with SEQUENCIA 2 and 1 come out as 1 then 2, and CODIGO breaks any
                // remaining tie so repeated calls see a stable order.
                var param = new EFSelectParam<PEDIDOIMPRESSAO>()
                {
                    Filter = r => r.CODIGOSITUACAOIMPRESSAO == (short)SituacoesImpressao.Autorizado &&
                                  r.CODIGOORIGEMIMPRESSAO != 1, // Diferente de Manual
                    Order = r => r.OrderBy(o => o.AUTORIZADOEM).ThenBy(o => o.SEQUENCIA).ThenBy(o => o.CODIGO),
                    Take = qtd
                };

                var entities = Options.Unit.PedidoImpressao.Select(param);

                foreach (var entity in entities)
                {
                    // Each entity is converted with MapperPedidoImpressao. An exception here drops
                    // the whole list and falls into the catches below.
                    var obj = MapperPedidoImpressao.Map(entity);

                    result.Add(obj);
                }

                response = new CommonObjects.Responses.ListResponse<ImpressaoPedidoModel>(result);
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                response = ex.Response.ToListResponse<ImpressaoPedidoModel>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                response = DbErrorHandler.HandleException(ex).ToListResponse<ImpressaoPedidoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new CommonObjects.Responses.ListResponse<ImpressaoPedidoModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Cancels the order's automatic (origin 0) jobs of the given type that are still pending,
        /// overwriting their observation with obs. Nothing is caught here, so a validation failure
        /// propagates to Criar after the manual job has already been added.
        /// </summary>
        private void CancelarAutomaticoInternal(int codPedido, TiposImpressao tipo, string obs)
        {
            var situacoes = new short[] { (short)SituacoesImpressao.NaoIniciado, (short)SituacoesImpressao.Autorizado };

            // TrackEntity is set because the loaded entities are changed and handed to Modify
            // below.
            var param = new EFSelectParam<PEDIDOIMPRESSAO>()
            {
                Filter = r => r.CODIGOPEDIDO == codPedido &&
                              r.CODIGOORIGEMIMPRESSAO == 0 && // Automático
                              r.CODIGOTIPOIMPRESSAO == (short)tipo &&
                              situacoes.Contains(r.CODIGOSITUACAOIMPRESSAO),
                //Ordena pelo Código para forçar previsibilidade
                Order = r => r.OrderBy(s => s.CODIGO),
                SelectOptions = { TrackEntity = true }
            };

            var entities = Options.Unit.PedidoImpressao.Select(param);

            foreach (var entity in entities)
            {
                entity.CODIGOSITUACAOIMPRESSAO = (short)SituacoesImpressao.Cancelado;
                //Sempre sobrescreve a observação porque já atinge o limite do campo
                entity.OBSERVACAO = obs;
                // Validation runs per entity. A failure throws before Modify, while entities
                // earlier in the CODIGO order have already been modified.
                entity.GetValidationResponse().ThrowWhenFalse();

                Options.Unit.PedidoImpressao.Modify(entity);
            }
        }

        /// <summary>
        /// Creates one job unless a pending one of the same type and origin exists. In that case
        /// nothing is written and a successful response with the logged message is returned. After
        /// a creation, the response carries the int returned by Add.
        /// </summary>
        public CommonObjects.Responses.IExecutionResponse Criar(int codPedido, NovaImpressaoParam param)
        {
            CommonObjects.Responses.IExecutionResponse response;

            try
            {
                // The check is for the requested origin only. A manual request that finds a
                // pending manual job returns here, before the automatic jobs would be cancelled.
                if (VerificarImpressaoPendenteInternal(codPedido, (short)param.Tipo, (short)param.Origem))
                {
                    string msg = RegistrarImpressaoExistente(codPedido, param.Tipo, param.Origem);

                    return new CommonObjects.Responses.ExecutionResponse(true, msg);
                }

                // One server timestamp is used for INSERIDOEM, AUTORIZADOEM, PROCESSADOEM and the
                // cancellation note, so all of them match exactly.
                var dataServidor = Options.Unit.Db.ObterDataHoraServidor();

                var entity = new PEDIDOIMPRESSAO
                {
                    INSERIDOEM = dataServidor,
                    CODIGOPEDIDO = codPedido,
                    CODIGOCONTATOLOGADO = param.CodigoContatoLogado,
                    CODIGOTIPOIMPRESSAO = (short)param.Tipo,
                    CODIGOORIGEMIMPRESSAO = (short)param.Origem,
                    CODIGOSITUACAOIMPRESSAO = (short)param.Situacao
                };

                // Timestamps follow the starting situation. Autorizado gets AUTORIZADOEM,
                // Concluido gets both AUTORIZADOEM and PROCESSADOEM, and NaoIniciado or Cancelado
                // get neither.
                if (param.Situacao == SituacoesImpressao.Autorizado || param.Situacao == SituacoesImpressao.Concluido)
                {
                    entity.AUTORIZADOEM = dataServidor;
                }

                if (param.Situacao == SituacoesImpressao.Concluido)
                {
                    entity.PROCESSADOEM = dataServidor;
                }

                entity.GetValidationResponse().ThrowWhenFalse();

                var result = Options.Unit.PedidoImpressao.Add(entity);

                // The cancellation runs after Add and only touches origin 0 jobs, so the manual
                // job just added is not affected by it.
                if (param.Origem == OrigensImpressao.Manual)
                {
                    //Cancela as impressões automáticas
                    string obs = $"Cancelado por impressão manual em {dataServidor}";
                    CancelarAutomaticoInternal(codPedido, param.Tipo, obs);
                }

                response = new CommonObjects.Responses.SingleResponse<int>(result);
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                response = ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new CommonObjects.Responses.SingleResponse<int>(ex);
            }

            return response;
        }

        /// <summary>
        /// Creates an automatic Cozinha job and an automatic Conta job for the order, each with its
        /// own starting situation taken from param. A type that already has a pending automatic job
        /// is skipped without stopping the other, so a second identical call creates nothing. A
        /// failure in the Conta step comes after the Cozinha job was added. Success returns a plain
        /// ExecutionResponse with no code.
        /// </summary>
        public CommonObjects.Responses.IExecutionResponse CriarCombinada(int codPedido, ImpressaoCombinadaParam param)
        {
            CommonObjects.Responses.IExecutionResponse response;

            var tiposImpressao = new[] { TiposImpressao.Cozinha, TiposImpressao.Conta };
            OrigensImpressao origem = OrigensImpressao.Automatica;

            try
            {
                var dataServidor = Options.Unit.Db.ObterDataHoraServidor();

                foreach (var tipo in tiposImpressao)
                {
                    //A impressão já existe, será ignorada
                    if (VerificarImpressaoPendenteInternal(codPedido, (short)tipo, (short)origem))
                    {
                        // The existing job is logged and the loop moves on to the next type.
                        string msg = RegistrarImpressaoExistente(codPedido, tipo, origem);
                        continue;
                    }

                    var entity = new PEDIDOIMPRESSAO
                    {
                        INSERIDOEM = dataServidor,
                        CODIGOPEDIDO = codPedido,
                        CODIGOCONTATOLOGADO = param.CodigoContatoLogado,
                        CODIGOORIGEMIMPRESSAO = (short)origem,
                        CODIGOTIPOIMPRESSAO = (short)tipo
                    };

                    if (tipo == TiposImpressao.Cozinha)
                    {
                        entity.CODIGOSITUACAOIMPRESSAO = (short)param.SituacaoCozinha;
                    }
                    else
                    {
                        entity.CODIGOSITUACAOIMPRESSAO = (short)param.SituacaoConta;
                    }

                    // Here only situation code 2 stamps AUTORIZADOEM, and PROCESSADOEM is never
                    // set in this method, unlike Criar.
                    if (entity.CODIGOSITUACAOIMPRESSAO == 2)
                    {
                        entity.AUTORIZADOEM = dataServidor;
                    }
                    entity.GetValidationResponse().ThrowWhenFalse();

                    Options.Unit.PedidoImpressao.Add(entity);
                }

                response = new CommonObjects.Responses.ExecutionResponse();
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                response = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new CommonObjects.Responses.ExecutionResponse(ex);
            }

            return response;
        }

        /// <summary>
        /// Moves every NaoIniciado job of the order and type, of any origin, to Autorizado,
        /// stamping one server time and the given sequence. Jobs already authorized are left alone,
        /// so a repeated call doesn't change their AUTORIZADOEM or SEQUENCIA. When no rows match,
        /// nothing happens and no error is raised.
        /// </summary>
        private void AutorizarInternal(int codPedido, TiposImpressao tipo, int? sequencia)
        {
            var dataServidor = Options.Unit.Db.ObterDataHoraServidor();

            var param = new EFSelectParam<PEDIDOIMPRESSAO>()
            {
                Filter = r => r.CODIGOPEDIDO == codPedido &&
                              r.CODIGOTIPOIMPRESSAO == (short)tipo &&
                              r.CODIGOSITUACAOIMPRESSAO == (short)SituacoesImpressao.NaoIniciado,
                //Ordena pelo Código para forçar previsibilidade
                Order = r => r.OrderBy(s => s.CODIGO),
                SelectOptions = { TrackEntity = true }
            };

            var entities = Options.Unit.PedidoImpressao.Select(param);

            foreach (var entity in entities)
            {
                entity.CODIGOSITUACAOIMPRESSAO = (short)SituacoesImpressao.Autorizado;
                entity.AUTORIZADOEM = dataServidor;
                // Autorizar passes null here, so jobs authorized that way have no SEQUENCIA. Their
                // place in ListarPendentes then follows AUTORIZADOEM and how the database orders
                // null sequences.
                entity.SEQUENCIA = sequencia;

                entity.GetValidationResponse().ThrowWhenFalse();

                Options.Unit.PedidoImpressao.Modify(entity);
            }
        }

        /// <summary>
        /// Authorizes without a sequence and returns success even when no job matched.
        /// </summary>
        public CommonObjects.Responses.IExecutionResponse Autorizar(int codPedido, TiposImpressao tipo)
        {
            try
            {
                AutorizarInternal(codPedido, tipo, null);
                return new CommonObjects.Responses.ExecutionResponse();
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new CommonObjects.Responses.ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Works like Autorizar but records sequencia on each authorized job. ListarPendentes uses
        /// it to order jobs that share an authorization time.
        /// </summary>
        public CommonObjects.Responses.IExecutionResponse AutorizarSequencia(int codPedido, int sequencia, TiposImpressao tipo)
        {
            try
            {
                AutorizarInternal(codPedido, tipo, sequencia);
                return new CommonObjects.Responses.ExecutionResponse();
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new CommonObjects.Responses.ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Sets one job, found by its code, to the given situation and stamps PROCESSADOEM from the
        /// server clock, whatever its current situation. A missing code throws
        /// RuleValidationException with the NaoLocalizado resource text.
        /// </summary>
        private void MarcarComoInternal(int codImpressao, SituacoesImpressao situacao, string observacao)
        {
            var entity = Options.Unit.PedidoImpressao.Find(codImpressao);

            if (entity == null)
            {
                throw new CommonObjects.RuleValidationException(string.Format(Consumer.Resources.Services.PadraoRes.NaoLocalizado, codImpressao));
            }

            entity.CODIGOSITUACAOIMPRESSAO = (short)situacao;
            entity.PROCESSADOEM = Options.Unit.Db.ObterDataHoraServidor();

            // A null or empty observation keeps the existing OBSERVACAO, so MarcarComoProcessado
            // never clears it.
            if (!string.IsNullOrEmpty(observacao))
            {
                //Obs é chumbado com tamanho máximo 255 na tabela
                entity.OBSERVACAO = observacao.LadoEsquerdo(255);
            }

            entity.GetValidationResponse().ThrowWhenFalse();

            Options.Unit.PedidoImpressao.Modify(entity);
        }

        /// <summary>
        /// Marks a job Concluido through RetryExecutor, using a fixed strategy built from 2 and a
        /// 5-second interval. The Firebird detection strategy is handed to the executor to classify
        /// failures, and the callback logs each failed attempt with its number.
        /// </summary>
        public CommonObjects.Responses.IExecutionResponse MarcarComoProcessado(int codImpressao)
        {
            CommonObjects.Responses.IExecutionResponse response;

            try
            {
                var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectionStrategy = new Db.Firebird.EF.EFFbErrorDetectionStrategy();

                response = new Common.RetryPattern.RetryExecutor(Logger)
                    .Execute(strategy, detectionStrategy, delegate ()
                        {
                            MarcarComoInternal(codImpressao, SituacoesImpressao.Concluido, null);
                            return new CommonObjects.Responses.ExecutionResponse();
                        },
                    (ex, tentativa) =>
                    {
                        Logger?.WriteAlert($"Falha ao marcar a impressão {codImpressao} como processada na tentativa {tentativa}. Nova tentativa em breve. Erro: {ex.Message}");
                    });
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                response = ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new CommonObjects.Responses.SingleResponse<int>(ex);
            }

            return response;
        }

        /// <summary>
        /// Follows the same retry path as MarcarComoProcessado, setting Cancelado and storing
        /// observacao cut to its first 255 characters.
        /// </summary>
        public CommonObjects.Responses.IExecutionResponse MarcarComoCancelado(int codImpressao, string observacao)
        {
            CommonObjects.Responses.IExecutionResponse response;

            try
            {
                var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detectionStrategy = new Db.Firebird.EF.EFFbErrorDetectionStrategy();

                response = new Common.RetryPattern.RetryExecutor(Logger)
                    .Execute(strategy, detectionStrategy, delegate ()
                        {
                            MarcarComoInternal(codImpressao, SituacoesImpressao.Cancelado, observacao);
                            return new CommonObjects.Responses.ExecutionResponse();
                        },
                    (ex, tentativa) =>
                    {
                        Logger?.WriteAlert($"Falha ao marcar a impressão {codImpressao} como cancelada na tentativa {tentativa}. Nova tentativa em breve. Erro: {ex.Message}");
                    });
            }
            catch (CommonObjects.Responses.ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                response = ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new CommonObjects.Responses.SingleResponse<int>(ex);
            }

            return response;
        }

        /// <summary>
        /// Loads one print job by its code; a missing code answers an unsuccessful response.
        /// </summary>
        public System.Threading.Tasks.Task<CommonObjects.Responses.SingleResponse<ImpressaoPedidoDto>> SelecionarAsync(int codImpressao)
        {
            // Task.Run moves the blocking repository call to the thread pool. Errors are turned
            // into responses inside it, so the task completes rather than faults.
            return System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    var entity = Options.Unit.PedidoImpressao.Find(codImpressao);
                    if (entity == null)
                        return new CommonObjects.Responses.SingleResponse<ImpressaoPedidoDto>(false, $"Impressão {codImpressao} não encontrada.");
                    return new CommonObjects.Responses.SingleResponse<ImpressaoPedidoDto>(entity.MapObject<ImpressaoPedidoDto>());
                }
                catch (Exception ex)
                {
                    Logger?.WriteException(ex);
                    return new CommonObjects.Responses.SingleResponse<ImpressaoPedidoDto>(ex);
                }
            });
        }

        /// <summary>
        /// Print jobs inserted in the period of the search (all when it has none), ordered by code as the
        /// search asks and capped by its Take.
        /// </summary>
        public System.Threading.Tasks.Task<CommonObjects.Responses.ListResponse<ImpressaoPedidoModel>> PesquisarAsync(ServiceAbstractions.Services.Pedidos.PedidoModels.PesquisaPedidoParam param)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // A null param or Periodo leaves both bounds null, which turns the filter off.
                    // Bounds are inclusive: with Inicio 08:00 and Termino 12:00, a job inserted at
                    // exactly 12:00 is kept.
                    var inicio = param?.Periodo?.Inicio;
                    var termino = param?.Periodo?.Termino;
                    var select = new EFSelectParam<PEDIDOIMPRESSAO>()
                    {
                        Filter = r => (inicio == null || r.INSERIDOEM >= inicio) && (termino == null || r.INSERIDOEM <= termino),
                        Order = param?.OrderCodigo == CALVONO.Common.Data.SortDirections.Desc
                            ? r => r.OrderByDescending(o => o.CODIGO)
                            : r => r.OrderBy(o => o.CODIGO),
                        Take = param?.Take
                    };
                    // Rows are mapped with the Map extension and materialized with ToList inside
                    // the try, so query failures surface here and become an error response.
                    var result = Options.Unit.PedidoImpressao.Select(select).Select(e => e.Map()).ToList();
                    return new CommonObjects.Responses.ListResponse<ImpressaoPedidoModel>(result);
                }
                catch (Exception ex)
                {
                    Logger?.WriteException(ex);
                    return new CommonObjects.Responses.ListResponse<ImpressaoPedidoModel>(ex);
                }
            });
        }
    }
}
