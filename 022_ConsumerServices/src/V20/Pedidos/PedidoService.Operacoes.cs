using CALVONO.Common.Extensions;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.Abstractions.RetryPattern;
using Consumer.Common.Db;
using Consumer.Common.RetryPattern;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.Extensoes;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.LogModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService : ServiceUnit, IPedidoService
    {
        #region PrivateMethods

        /// <summary>
        /// Esse método retornar uma implementação de pedido que extende do <see cref="IPedidoMinimo"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="param"></param>
        /// <returns></returns>
        private T CriarPedidoMinimoInternal<T>(NovoPedidoParam param) where T : IPedidoMinimo, new()
        {
            // Only the fields common to every IPedidoMinimo are filled here. Callers such as
            // CriarPeditoDto add the type-specific fields after this returns.
            T model = new T() {
                TipoEnum = param.Tipo,
                OrigemEnum = param.Origem,
                CodigoUsuarioCriador = param.CodigoUsuario,
                CodigoColaborador = param.CodigoColaborador,
                CodigoContatoCliente = param.CodigoCliente,
                Observacao = param.Observacao,
                QuantidadePessoas = param.QtdPessoas,
                Tag = param.Tag,
                Senha = param.Senha,
                NumeroMesa = param.NumeroMesa,
            };

            // Table orders take their number from NumeroMesaComanda, and the `!` requires it to be
            // set. A table order without it throws InvalidOperationException here. Every other
            // type stores the integer value of its PedidosTipo as Numero, so all non-table orders
            // of one type share the same number.
            if (param.Tipo == PedidosTipo.Mesa)
                model.Numero = param.NumeroMesaComanda!.Value;
            else
                model.Numero = param.Tipo.ToInt32();

            return model;
        }

        /// <summary>
        /// Este método cria e retorna os dados de um novo pedido comum
        /// </summary>
        private PedidoDto CriarPeditoDto(NovoPedidoParam param)
        {
            PedidoDto model = CriarPedidoMinimoInternal<PedidoDto>(param);
            // The opening time comes from the database server clock, not the local machine, so
            // orders from different terminals are stamped on one time base.
            model.AbertoEm =  Options.Unit.Db.ObterDataHoraServidor();
            model.MaquinaIdFull = param.MaquinaId;
            model.PercentualTaxaServico = param.PercentualTaxaServico;

            return model;
        }

        /// <summary>
        /// Este método cria o registro no LOG do sistema referente ao pedido informado
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        private void CriarLogInternal(int codPedido, ExclusaoPedidoParam param)
        {
            // The log entry pairs the order code with the user and the admin user who authorised
            // it, plus the reason. ThrowWhenFalse turns a failed write into an exception, so the
            // caller's catch decides the outcome instead of the failure passing unnoticed.
            var logModel = new NovoLogParam
            {
                CodigoPedido = codPedido,
                CodigoUsuario = param.CodigoUsuario,
                CodigoUsuarioAdmin = param.CodigoUsuarioAdmin,
                Motivo = param.Motivo
            };

            // Grava LOG da exclusão
            srvLog.Criar(logModel).ThrowWhenFalse();
        }

        #endregion

        #region MetodosInterface

        #region Validações

        /// <summary>
        /// Este método valida se o pedido informado pode ser atualizado
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser atualizado</param>
        public IExecutionResponse ValidarEdicao(int codPedido, ValidarEdicaoPedidoParam param)
        {
            IExecutionResponse result;
            var mensagens = new List<string>();

            try
            {
                // Carrega entidade à partir do Código informado
                var entity = SelecionarValidacaoInternal(codPedido, false);
                // Each check below runs even when an earlier one fails. The messages are collected
                // so the caller receives every reason at once, not just the first.
                IExecutionResponse validacao;

                // Verifica se o pedido esta fechado
                validacao = entity.VerificarFechado();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                // Verifica se o pedido esta excluído
                validacao = entity.VerificarExcluido();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                // The requested-bill check runs only when the caller asks for it, so an order
                // already marked for closing can still be edited by default.
                if (param.ValidarPedidoEmFechamento)
                {
                    // Verifica se o pedido esta com a conta solicitada
                    validacao = entity.VerificarContaSolicitada();
                    if (!validacao.Success)
                        mensagens.Add(validacao.ErrorMessage);
                }

                result = mensagens.CriarResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método valida se o pedido informado pode ser finalizado
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser finalizado</param>
        public IExecutionResponse ValidarFinalizacao(int codPedido)
        {
            IExecutionResponse result;
            var mensagens = new List<string>();

            try
            {
                // Carrega entidade à partir do Código informado
                var entity = SelecionarValidacaoInternal(codPedido, false);
                IExecutionResponse validacao;

                // Verifica se o pedido esta fechado
                validacao = entity.VerificarFechado();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                // Verifica se o pedido esta excluído
                validacao = entity.VerificarExcluido();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                // Verifica se esta sendo processado pelo mobile
                validacao = entity.ValidarProcessamentoMobile();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                result = mensagens.CriarResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método valida se o pedido informado pode ser excluído
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser excluído</param>
        public IExecutionResponse ValidarExclusao(int codPedido)
        {
            IExecutionResponse result;
            var mensagens = new List<string>();

            try
            {
                // Carrega entidade à partir do Código informado
                var entity = SelecionarValidacaoInternal(codPedido, false);
                IExecutionResponse validacao;

                // Verifica se esta sendo processado pelo mobile
                validacao = entity.ValidarProcessamentoMobile();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                result = mensagens.CriarResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método valida se o pedido informado pode ser reaberto
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser reaberto</param>
        public IExecutionResponse ValidarReabertura(int codPedido)
        {
            IExecutionResponse result;
            List<string> mensagens = new();

            try
            {
                var entity = SelecionarValidacaoInternal(codPedido, false);
                IExecutionResponse validacao;

                validacao = entity.VerificarAberto();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                validacao = entity.VerificarExcluido();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                validacao = entity.VerificarNotaEmitida();
                if (!validacao.Success)
                    mensagens.Add(validacao.ErrorMessage);

                // The type comes from the loaded entity, so the rule below applies to the order's
                // current type.
                var tipo = entity.RetornarTipo();

                // Cashier orders can never be reopened, whatever the result of the earlier checks.
                if (tipo == PedidosTipo.Caixa)
                    mensagens.Add("Não é possível reabrir um pedido do caixa!");

                else if (tipo == PedidosTipo.Mesa)
                {
                    // A table order can be reopened only while its table number is free. NUMERO
                    // must have a value for table orders, or the `!` throws, and that exception is
                    // caught and returned as a failed response.
                    if (!VerificarNumeroDisponivelInternal(entity.NUMERO!.Value))
                        mensagens.Add("A mesa está ocupada! Para reabrir o pedido é necessário que a mesa esteja disponível!");
                }

                result = mensagens.CriarResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método verifica se o pedido informado pode ser editado. Este método retorna um Response para melhor identificar as possíveis falhas na operação
        /// </summary>
        /// <param name="param"></param>
        public IExecutionResponse VerificarEdicao(int codPedido, VerificacaoEdicaoParam param)
        {
            IExecutionResponse result;
            List<string> validacoes = new();

            try
            {
                // No null check follows this Find. A missing order throws when DATADELETE is read,
                // and the catch below returns that as a failed response.
                PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido);

                // Unlike the Validar methods, this chain stops at the first matching condition, so
                // at most one message is returned. The order is: deleted, closed, invoice issued,
                // type changed, bill requested.
                if (pedido.DATADELETE.HasValue)
                {
                    validacoes.Add("Não é possível realizar alterações neste pedido pois ele já foi excluído.");
                }
                else if (pedido.DATAFECHAMENTO.HasValue)
                {
                    validacoes.Add("Não é possível realizar alterações neste pedido pois ele já foi finalizado.");
                }
                else if (pedido.NOTAEMITIDA == 1)
                {
                    validacoes.Add("Pedido possui nota fiscal emitida.");
                }
                else if (param.Numero.HasValue && param.Numero.Value != pedido.NUMERO)
                {
                    // Any number other than the stored one is reported as a change of type.
                    // Example: an order stored with NUMERO 12 and checked with Numero 0 is
                    // rejected.
                    if (param.Numero.Value != pedido.NUMERO)
                        validacoes.Add("Não é possível realizar alterações neste pedido pois houve alteração no tipo.");
                }
                else if (!param.IgnorarSolicitacaoConta && pedido.CONTASOLICITADA == OpcoesSN.Sim)
                {
                    validacoes.Add("Não é possível realizar alterações neste pedido pois já foi solicitado o fechamento da conta.");
                }

                result = validacoes.CriarResponse(string.Format("Existem validações - Pedido: {0}", codPedido));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método verifica o status da entrega de um pedido de delivery. Este método retorna um Response para melhor identificar as possíveis falhas na operação
        /// </summary>
        public IExecutionResponse VerificarStatusDelivery(int codPedido)
        {
            IExecutionResponse result;
            List<string> validacoes = new();

            try
            {
                // DELIVERY is included in the same query because its STATUS is read below.
                var selectFirstOptions = new EFSelectOptions<PEDIDOS>(false)
                {
                    Includes = { r => r.DELIVERY }
                };

                // A missing order raises DBKeyNotFoundException, which the general catch turns
                // into a failed response.
                var pedido = Options.Unit.Pedido.Find(codPedido, selectFirstOptions) ?? throw new DBKeyNotFoundException(codPedido);

                // Only open orders with NUMERO 0 that have a DELIVERY record are checked. Any
                // other order passes with no messages.
                if (pedido.NUMERO == 0 && pedido.DELIVERY != null && pedido.EstaAberto)
                {
                    // Only the statuses "S" and "F" block changes. Any other status, or a null
                    // status, lets the order be edited.
                    if (pedido.DELIVERY?.STATUS == "S")
                    {
                        validacoes.Add("Não é possível realizar alterações neste pedido pois o status foi alterado para 'Saiu para Entrega'.");
                    }
                    else if (pedido.DELIVERY?.STATUS == "F")
                    {
                        validacoes.Add("Não é possível realizar alterações neste pedido pois o status foi alterado para 'Finalizado / Entregue'.");
                    }
                }

                result = validacoes.CriarResponse("Existem validações");
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// <para>
        /// Este método atribui um fiado ao pedido informado
        /// </para>
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="codigoContato">Código do contato fiado</param>
        public IExecutionResponse AtribuirFiado(int codPedido, int codigoContato)
        {
            IExecutionResponse result;

            try
            {
                // Seleciona entidade à partir do Código do Pedido
                PEDIDOS entity = SelecionarValidacaoInternal(codPedido);

                // Informo o contato fiado
                entity.CODIGOCONTATOFIADO = codigoContato;
                // The on-credit contact becomes the customer only when no customer is set yet, so
                // an existing customer is kept.
                if (!entity.CODIGOCONTATOCLIENTE.HasValue) entity.CODIGOCONTATOCLIENTE = codigoContato;

                var rows = Options.Unit.Pedido.Modify(entity);
                // Modify reporting zero affected rows is treated as a save failure, not as
                // success.
                result = rows == 0 ? new ExecutionResponse(false, PadraoRes.ErroAoSalvar) : new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                result = ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método realiza a finalização de um pedido
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser finalizado</param>
        /// <param name="param"></param>
        public IExecutionResponse Finalizar(int codPedido, FinalizacaoPedidoParam param)
        {
            IExecutionResponse result;

            try
            {
                // Carrega entidade à partir do Código informado
                var entity = SelecionarValidacaoInternal(codPedido);

                // Informa a data de fechamento para finalizar o pedido
                entity.DATAFECHAMENTO = Options.Unit.Db.ObterDataHoraServidor();

                // Finishing only stamps DATAFECHAMENTO with the server time. It does not run
                // ValidarFinalizacao first.
                var rows = Options.Unit.Pedido.Modify(entity);
                result = rows == 0 ? new ExecutionResponse(false, PadraoRes.ErroAoSalvar) : new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                result = ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método realiza a reabertura de um pedido
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser reaberto</param>
        public IExecutionResponse Reabrir(int codPedido)
        {
            IExecutionResponse result;

            try
            {
                // Carrega entidade à partir do Código informado
                var entity = SelecionarValidacaoInternal(codPedido);

                // Limpa a data de fechamento para reabrir o pedido
                entity.DATAFECHAMENTO = null;

                // Limpa o campo contato fiado
                entity.CODIGOCONTATOFIADO = null;

                // Marcar o CONTASOLICITADA como false
                entity.CONTASOLICITADA = OpcoesSN.Nao;

                var rows = Options.Unit.Pedido.Modify(entity);
                result = rows == 0 ? new ExecutionResponse(false, PadraoRes.ErroAoSalvar) : new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                result = ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Este método altera o cliente do pedido informado.
        /// </summary>
        /// <param name="codPedido">Código do pedido à ser alterado</param>
        /// <param name="param">Parametros que variam a execução do método dependendo da informação informada</param>
        /// <returns>Resposta com sucesso ou falha</returns>
        public IExecutionResponse AlterarCliente(int codPedido, AtualizacaoClienteParam param)
        {
            IExecutionResponse result;

            try
            {
                PEDIDOS pedido = SelecionarValidacaoInternal(codPedido);
                // The customer change is refused when ValidarAlteracaoValoresInternal throws,
                // before any field is touched.
                ValidarAlteracaoValoresInternal(pedido);

                pedido.CODIGOCONTATOCLIENTE = param.CodigoCliente;

                // Online orders keep their delivery fee even when the caller asks to clear it.
                if (param.LimparTaxaEntrega && !pedido.IsOnline())
                {
                    pedido.VALORENTREGA = 0;
                }

                // The flag is reset first so that removing the customer (null CodigoCliente)
                // leaves it at 0. When a customer is given, the flag is then copied from that
                // contact.
                pedido.ICMSDESONDIMINUIVALORNF = 0;

                if (param.CodigoCliente.HasValue)
                {
                    // A customer code that does not match any contact aborts the change with a
                    // validation exception, so no customer is saved.
                    CONTATOS cliente = Options.Unit.Contato.Find(param.CodigoCliente.ToInt32()) ?? throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, param.CodigoCliente));
                    pedido.ICMSDESONDIMINUIVALORNF = cliente.ICMSDESONDIMINUIVALORNF;
                }

                // Unlike AtribuirFiado and Finalizar, this does not check the number of affected
                // rows. Success is returned whenever Modify does not throw.
                Options.Unit.Pedido.Modify(pedido);
                result = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                result = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Atualiza a entrity atual do pedido com a observação passada
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="observacao">Descrição da observação</param>
        public IExecutionResponse AlterarObservacao(int codPedido, string observacao)
        {
            IExecutionResponse res;

            try
            {
                // With 2 retries and a 5-second delay, the order can be attempted up to 3 times,
                // waiting about 10 seconds in all. The Firebird error strategy decides which
                // exceptions are retried.
                var retry = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errorDetect = new Consumer.Db.Firebird.EF.EFFbErrorDetectionStrategy();

                // 2. Crie o executor de resiliência
                var executor = new Consumer.Common.RetryPattern.RetryExecutor(Logger);

                res = executor.Execute(retry, errorDetect,
                    () => {
                        // The order is reloaded inside the retried action, so each attempt starts
                        // from the current database row instead of the entity from the failed
                        // attempt.
                        var entity = SelecionarValidacaoInternal(codPedido);
                        // The note is stored in the NOME column.
                        entity.NOME = observacao;
                        Options.Unit.Pedido.Modify(entity);
                        return new ExecutionResponse();
                    },
                    (ex, tentativa) => {
                        Logger?.WriteAlert($"Falha ao alterar a observação do pedido {codPedido} na tentativa {tentativa}. Nova tentativa em breve. Erro: {ex.Message}");
                    });
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                res = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                res = new ExecutionResponse(ex);
            }

            return res;
        }

        /// <summary>
        /// Realiza a definição do status de fechamento de um pedido.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="param">Parametros que variam a execução do método dependendo da informação informada</param>
        /// <returns>Resultado da operação, informando erro e sucesso.</returns>
        public IExecutionResponse DefinirStatusFechamento(int codPedido, DefinicaoStatusFechamentoParam param)
        {
            IExecutionResponse result;

            try
            {
                var entity = SelecionarValidacaoInternal(codPedido);
                // Starting from the current print flag means a status other than the two handled
                // below leaves both flags as they were.
                var imprimirConta = entity.IMPRESSAOSOLICITADA;

                switch (param.StatusFechamento)
                {
                    case PedidosStatusFechamento.FecharEImprimir:
                        entity.CONTASOLICITADA = OpcoesSN.Sim;
                        imprimirConta = OpcoesSN.Sim;
                        break;

                    case PedidosStatusFechamento.CancelarFechamento:
                        {
                            entity.CONTASOLICITADA = OpcoesSN.Nao;
                            imprimirConta = OpcoesSN.Nao;
                        }

                        break;
                }

                // The print request is written only when the configuration enables printing on
                // closing and the operation came from a user. Otherwise CONTASOLICITADA still
                // changes, but IMPRESSAOSOLICITADA is left untouched.
                if (ConfiguracaoFlyweight.GetPedidoConfig(false).ImprimeContaAoMarcarFechamento && param.OrigemOperacao == OrigemOperacao.Usuario)
                {
                    entity.IMPRESSAOSOLICITADA = imprimirConta;
                }

                    Options.Unit.Pedido.Modify(entity);

                result = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        /// <summary>
        /// Solicita impressão da conta do pedido.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="opcao">String Sim ou Não</param>
        public IExecutionResponse SolicitarImpressaoConta(int codPedido, string opcao)
        {
            IExecutionResponse result;

            try {
                // Same retry policy as AlterarObservacao: up to 3 attempts, 5 seconds apart, each
                // reloading the order.
                var retry = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errorDetect = new Consumer.Db.Firebird.EF.EFFbErrorDetectionStrategy();

                // 2. Crie o executor de resiliência
                var executor = new Consumer.Common.RetryPattern.RetryExecutor(Logger);

                result = executor.Execute(retry, errorDetect,
                    () => {
                        var pedido = SelecionarValidacaoInternal(codPedido);
                        // The option string is stored exactly as received, with no check that it
                        // is a valid yes/no value.
                        pedido.IMPRESSAOSOLICITADA = opcao;
                        Options.Unit.Pedido.Modify(pedido);
                        return new ExecutionResponse();
                    },
                    (ex, tentativa) => {
                        Logger?.WriteAlert($"Falha ao solicitar impressão da conta do pedido {codPedido} na tentativa {tentativa}. Nova tentativa em breve. Erro: {ex.Message}");
                    });
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new ExecutionResponse(ex);
            }

            return result;
        }

        #endregion

        #endregion
    }
}
