using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.Services.Extensoes;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService, IHubService, ILoggable, IDisposable
    {
        #region Métodos Privados

        /// <summary>
        /// Valida as regras de negócio para a edição do pedido (método interno para execução em transações externas)
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido a ser finalizado</param>
        /// <param name="param">Parâmetros para a execução do serviço</param>
        /// <returns>Lista de erros da validação</returns>
        private IExecutionResponse ValidarEdicaoInternal(IUnitOptions options, Int32 codPedido, ValidacaoEdicaoParam param)
        {
            IExecutionResponse response;
            var mensagens = new List<string>();
            #region Criação dos serviços de apoio
            IPedidoService pedidoService = Factory.CriarPedidoService(options);
            IDeliveryService deliveryService = Factory.CriarDeliveryService(options);
            #endregion
            // Failing to read the order type throws instead of adding a message, because the
            // delivery rule below needs the type.
            var tipoPedidoResp = pedidoService.SelecionarTipo(codPedido);
            tipoPedidoResp.ThrowWhenFalse();
            var tipo = tipoPedidoResp.Model;
            var paramEdicaoPedido = new ValidarEdicaoPedidoParam(param.ValidarPedidoEmFechamento);
            response = pedidoService.ValidarEdicao(codPedido, paramEdicaoPedido);
            // Failures are gathered into mensagens rather than returned at once, so the caller
            // gets every rule that failed in a single response.
            if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            // Delivery
            if (param.ValidarDelivery && tipo == PedidosTipo.Delivery)
            {
                response = deliveryService.ValidarEdicao(codPedido);
                if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            }
            return mensagens.CriarResponse();
        }

        /// <summary>
        /// Valida as regras de negócio para a finalização do pedido (método interno para execução em transações externas)
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido a ser finalizado</param>
        /// <param name="param">Parâmetros para a execução do serviço</param>
        /// <returns>Lista de erros da validação</returns>
        private IExecutionResponse ValidarFinalizacaoInternal(IUnitOptions options, Int32 codPedido, ValidacaoFinalizacaoParam param)
        {
            IExecutionResponse response;
            SingleResponse<Boolean?> responseBool;
            var mensagens = new List<String>();
            #region Criação dos serviços de apoio
            IPedidoService pedidoService = Factory.CriarPedidoService(options);
            IDeliveryService deliveryService = Factory.CriarDeliveryService(options);
            IItemPedidoService itemPedidoService = Factory.CriarItemPedidoService(options);
            INFComumService nfComumService = Factory.CriarNFComumService(options);
            #endregion
            var tipoPedidoResp = pedidoService.SelecionarTipo(codPedido);
            tipoPedidoResp.ThrowWhenFalse();
            var tipo = tipoPedidoResp.Model;
            // Rule failures are added to mensagens, while failed lookups below (ThrowWhenFalse)
            // throw. A broken query therefore never appears as a validation message.
            response = pedidoService.ValidarFinalizacao(codPedido);
            if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            // Delivery
            if (param.ValidarDelivery && tipo == PedidosTipo.Delivery)
            {
                response = deliveryService.ValidarFinalizacao(codPedido);
                if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            }
            // Itens
            if (param.ValidarItens)
            {
                response = itemPedidoService.ValidarItens(codPedido);
                if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            }
            // Validações origem Smartphone
            if (param.Origem == OrigemOperacao.ComandaMobile)
            {
                // The mobile checks run only when the close comes from the phone app: where the
                // close may happen, pending phone processing, and pending printing.
                var responseBoolean = pedidoService.VerificarOrigemFechamento(codPedido, param.Origem);
                responseBoolean.ThrowWhenFalse();
                if (!responseBoolean.Model) mensagens.Add(responseBoolean.Message);
                // Finalizando pedido na retaguarda - Verifica o processamento do smartphone pendente
                responseBool = pedidoService.VerificarProcessamentoPendente(codPedido);
                responseBool.ThrowWhenFalse();
                // Comparing with == true treats a null Model as "not pending".
                if (responseBool.Model == true) mensagens.Add("Pedido não processado pelo Consumer. Verificar status do processamento Mobile no servidor (Consumer Agent).");
                // Finalizando pedido na retaguarda - Verifica se a impressão vai ocorrer
                var impressaoPendenteResp = itemPedidoService.VerificarImpressaoPendente(codPedido);
                impressaoPendenteResp.ThrowWhenFalse();
                if (impressaoPendenteResp.Model) mensagens.Add("Pedido possui impressão pendente.");
            }
            // NF
            var nfeConfig = ConfiguracaoFlyweight.GetFiscalConfig();
            // The payment check for tax documents runs only when fiscal configuration is active.
            // With it off, any payment method passes.
            if (nfeConfig.Ativo)
            {
                // Havendo pagamentos, verifica se a forma de pagamento pode gerar nota
                responseBool = nfComumService.ValidarPagamentoEmissao(codPedido);
                responseBool.ThrowWhenFalse();
                // A null Model does not equal false, so it adds no message.
                if (responseBool.Model == false) mensagens.Add(responseBool.Message);
            }
            return mensagens.CriarResponse();
        }

        /// <summary>
        /// Valida as regras de negócio para a exclusão do pedido (método interno para execução em transações externas)
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido a ser finalizado</param>
        /// <returns>Lista de erros da validação</returns>
        private IExecutionResponse ValidarExclusaoInternal(IUnitOptions options, Int32 codPedido)
        {
            IExecutionResponse response;
            SingleResponse<Boolean?> responseBool;
            var mensagens = new List<String>();
            #region Criação dos serviços de apoio
            IPedidoService pedidoService = Factory.CriarPedidoService(options);
            IItemPedidoService itemPedidoService = Factory.CriarItemPedidoService(options);
            #endregion
            response = pedidoService.ValidarExclusao(codPedido);
            if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            responseBool = itemPedidoService.VerificarItensNaoCalculados(codPedido);
            responseBool.ThrowWhenFalse();
            // GetValueOrDefault treats a null result as "no uncalculated items". The messages
            // added come from the item response itself.
            if (responseBool.Model.GetValueOrDefault()) mensagens.AddRange(responseBool.ErrorMessages);
            return mensagens.CriarResponse(true);
        }

        /// <summary>
        /// Valida o estado do fechamento do pedido (método interno para execução em transações externas).
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="exigirAberto">
        /// true = pedido deve estar aberto; 
        /// false = pedido deve estar fechado; 
        /// null = não valida estado
        /// </param>
        /// <exception cref="DBKeyNotFoundException">Pedido não encontrado</exception>
        /// <exception cref="RuleValidationException">Estado do pedido inválido para a operação</exception>
        private void ValidarEstadoFechamentoInternal(IUnitOptions options, Int32 codPedido, Boolean? exigirAberto)
        {
            // One read serves every rule: the record must exist, and its DataFechamento decides
            // whether the order counts as open or closed.
            var fechamento = options.CmdUnit.PedidoCmd.SelecionarEstadoFechamento(codPedido);
            if (fechamento is null) throw new DBKeyNotFoundException(codPedido);
            // exigirAberto null only checks that the order exists, because neither state branch
            // matches.
            if (exigirAberto == true && fechamento.DataFechamento.HasValue)
            {
                Logger?.WriteInfo($"Pedido {codPedido}: já finalizado em {fechamento.DataFechamento}, operação descartada.");
                throw new RuleValidationException(String.Format(Resources.Services.PedidoServiceRes.PedidoJaFinalizado, codPedido));
            }
            if (exigirAberto == false && !fechamento.DataFechamento.HasValue)
            {
                Logger?.WriteInfo($"Pedido {codPedido}: não está finalizado, operação descartada.");
                throw new RuleValidationException(String.Format(Resources.Services.PedidoServiceRes.PedidoNaoFinalizado, codPedido));
            }
        }

        /// <summary>
        /// Valida se o pedido permite alteração de valores financeiros (método interno para execução em transações externas)
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido</param>
        /// <exception cref="DBKeyNotFoundException">Pedido não encontrado</exception>
        /// <exception cref="RuleValidationException">Pedido não permite alteração de valores</exception>
        private void ValidarAlteracaoValoresInternal(IUnitOptions options, Int32 codPedido)
        {
            var fechamento = options.CmdUnit.PedidoCmd.SelecionarEstadoFechamento(codPedido);
            if (fechamento is null) throw new DBKeyNotFoundException(codPedido);
            // ValidarAlteracao returns a message when a change is refused and null when values may
            // change. It decides using both the closing date and whether a tax document was
            // issued.
            var erro = RegraValoresPedido.ValidarAlteracao(codPedido, fechamento.DataFechamento, fechamento.NotaEmitida);
            if (erro != null)
            {
                Logger?.WriteInfo($"Pedido {codPedido}: alteração de valores descartada (finalizado em {fechamento.DataFechamento}, nota emitida: {fechamento.NotaEmitida}).");
                throw new RuleValidationException(erro);
            }
        }

        /// <summary>
        /// Verifica se o pedido deve pular o recálculo retroativo (método interno para execução em transações externas)
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="operacao">Nome do método que chamou (preenchido automaticamente)</param>
        /// <returns>true: pular recálculo; false: pode recalcular</returns>
        /// <exception cref="DBKeyNotFoundException">Pedido não encontrado</exception>
        private Boolean VerificarRecalculoIgnoradoInternal(IUnitOptions options, Int32 codPedido, [CallerMemberName] String operacao = "")
        {
            var fechamento = options.CmdUnit.PedidoCmd.SelecionarEstadoFechamento(codPedido);
            if (fechamento is null) throw new DBKeyNotFoundException(codPedido);
            // A true result makes the caller skip the recalculation. Nothing is thrown in that
            // case, unlike the validation methods above.
            var pular = RegraValoresPedido.IgnorarRecalculo(fechamento.DataFechamento);
            if (pular) Logger?.WriteInfo($"Pedido {codPedido}: finalizado em {fechamento.DataFechamento}, recálculo ignorado ({operacao}).");
            return pular;
        }

        /// <summary>
        /// Valida as regras de negócio para a reabertura do pedido (método interno para execução em transações externas)
        /// </summary>
        /// <param name="options">Opções de acesso compartilhado com as outras classes</param>
        /// <param name="codPedido">Código do pedido a ser reaberto</param>
        /// <returns>Lista de erros da validação</returns>
        private IExecutionResponse ValidarReaberturaInternal(IUnitOptions options, Int32 codPedido)
        {
            IExecutionResponse response;
            SingleResponse<Boolean> bool_;
            var mensagens = new List<String>();
            #region Criação dos serviços de apoio
            IPedidoService pedidoService = Factory.CriarPedidoService(options);
            INFComumService nfComumService = Factory.CriarNFComumService(options);
            ICampanhaService campanhaService = Factory.CriarCampanhaService(options);
            #endregion
            response = pedidoService.ValidarReabertura(codPedido);
            if (!response.Success) mensagens.AddRange(response.ErrorMessages);
            // Validações de nota fiscal
            bool_ = nfComumService.VerificarEmissaoNotaValida(codPedido);
            bool_.ThrowWhenFalse();
            // Here a true Model blocks the action: a valid tax document or campaign cashback
            // prevents reopening, and the reason is taken from the response message.
            if (bool_.Model) mensagens.Add(bool_.Message);
            // Extornar Cashback Campanha
            bool_ = campanhaService.VerificarCashbackCampanha(codPedido);
            bool_.ThrowWhenFalse();
            if (bool_.Model) mensagens.Add(bool_.Message);
            // The overall message is used only when mensagens has entries, following the other
            // validators that share CriarResponse.
            return mensagens.CriarResponse($"O pedido {codPedido} possui validações.");
        }
        #endregion

        public IExecutionResponse ValidarEdicao(Int32 codPedido, ValidacaoEdicaoParam param)
        {
            IUnitOptions options = null;
            try
            {
                // Each public validation opens its own connection and runs the Internal method
                // outside any transaction. Code that is already inside a transaction calls the
                // Internal methods directly with its own options.
                options = UnitUtils.Create(Logger, DbSettings);
                return ValidarEdicaoInternal(options, codPedido, param);
            }
            catch (ResponseException r)
            {
                Logger?.WriteException(r);
                return r.Response.ToExecutionResponse();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<PedidoDto>(e);
            }
            finally
            {
                // options is null if Create threw, hence the null-conditional disconnect.
                options?.Disconnect();
            }
        }

        public IExecutionResponse ValidarFinalizacao(Int32 codPedido, ValidacaoFinalizacaoParam param)
        {
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                return ValidarFinalizacaoInternal(options, codPedido, param);
            }
            catch (ResponseException r)
            {
                Logger?.WriteException(r);
                return r.Response.ToExecutionResponse();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<PedidoDto>(e);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Informa se o pedido pode ser excluído
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns>Retorna Success = false caso seja uma exclusão inválida</returns>
        public IExecutionResponse ValidarExclusao(Int32 codPedido)
        {
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                return ValidarExclusaoInternal(options, codPedido);
            }
            catch (ResponseException r)
            {
                Logger?.WriteException(r);
                // Here the response held by the exception is returned as it is, with no conversion
                // to another response type.
                return r.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        public SingleResponse<FinalizacaoVendaResp> Finalizar(Int32 codPedido, FinalizacaoVendaParam param)
        {
            SingleResponse<FinalizacaoVendaResp> response = null;
            PedidosTipo tipo;
            Decimal? valorFaltante = null;
            String nameTransaction = null;
            IUnitOptions options = null;
            try
            {
                var retorno = new FinalizacaoVendaResp();
                var validacoesParams = new ValidacaoFinalizacaoParam()
                {
                    Origem = param.OrigemOperacao
                };
                // Instância da base
                options = UnitUtils.Create(Logger, DbSettings);
                #region Criação dos serviços de apoio
                var service = Factory.CriarPedidoService(options);
                var serviceDelivery = Factory.CriarDeliveryService(options);
                var serviceItem = Factory.CriarItemPedidoService(options);
                var serviceFinan = Factory.CriarContaCorrenteService(options);
                var serviceFidel = Factory.CriarFidelidadeService(options);
                var serviceCom = Factory.CriarComumPedidoService(options);
                var serviceVal = Factory.CriarValidacaoService(options);
                #endregion
                // Validações gerais
                ValidarFinalizacaoInternal(options, codPedido, validacoesParams).ThrowWhenFalse();
                // Obtém o valor do fiado aceito pelo cliente
                if (param.Fiado is not null) valorFaltante = param.Fiado.ValorFaltante;
                // Obtém o tipo do pedido
                var respTipo = service.SelecionarTipo(codPedido);
                respTipo.ThrowWhenFalse();
                tipo = respTipo.Model;
                #region Início da transação
                // Every write below belongs to this one transaction. From here on, any failure
                // makes response unsuccessful and the finally block rolls back all of it.
                nameTransaction = options.Unit.StartTransaction();
                #endregion
                // Consiste o estado do fechamento do pedido (finalizado ou não)
                ValidarEstadoFechamentoInternal(options, codPedido, true);
                // Valida valores finais do pedido
                ValidarValoresInternal(options, codPedido, valorFaltante).ThrowWhenFalse();
                #region Grava falta aceita pelo atendente
                // The customer is attached to the order before the credit is posted to the current
                // account. Both steps use the same Fiado data, so either both are saved or the
                // rollback removes both.
                if (param.Fiado is not null)
                {
                    service.AtribuirFiado(codPedido, param.Fiado.CodigoCliente).ThrowWhenFalse();
                    serviceFinan.LancarPedido(codPedido, param.Fiado).ThrowWhenFalse();
                }
                #endregion
                #region Lançamento de fidelidade
                var pontuacaoResp = serviceFidel.PontuarFidelidade(codPedido);
                pontuacaoResp.ThrowWhenFalse();
                retorno.PontuouFidelidade = pontuacaoResp.Model;
                #endregion
                #region Finalização da nota e outros
                var fiscalConfig = ConfiguracaoFlyweight.GetFiscalConfig();
                if (fiscalConfig.Ativo)
                {
                    // Atribuindo Tag na Nota Fiscal identificando o fechamento no Mobile
                    if (param.OrigemOperacao == OrigemOperacao.ComandaMobile)
                    {
                        service.AtribuirTag(codPedido, "M-CP").ThrowWhenFalse();
                    }
                    // Gravando documento na Nota Fiscal (CPF/CNPJ)
                    if (fiscalConfig.GravarDocumento)
                    {
                        service.AtribuirDocumento(codPedido).ThrowWhenFalse();
                    }
                }
                #endregion
                #region Finalizar gorjeta do pedido se a config estiver ativa
                var configGorjeta = ConfiguracaoFlyweight.GetGorjetaConfig();
                if (configGorjeta.Ativo)
                {
                    serviceItem.AdicionarGorjeta(codPedido).ThrowWhenFalse();
                }
                #endregion
                #region Finalização do processo do delivery
                // The delivery status changes to "F" only for delivery orders and only when the
                // caller asks for it, so a delivery order can be closed without its status
                // changing.
                if (tipo == PedidosTipo.Delivery && param.FinalizarStatusDelivery)
                {
                    var statusParam = AtualizacaoStatusParam.Criar("F", param.TipoOperacao);
                    statusParam.CodigoUsuario = param.CodigoUsuario;
                    statusParam.NomeEstacao = param.NomeEstacao;
                    serviceDelivery.AtualizarStatus(codPedido, statusParam).ThrowWhenFalse();
                }
                #endregion
                #region Execução de métodos na finalização
                // The order itself is marked closed only after credit, loyalty points, tax tags,
                // tips and delivery status have been written. A failure in any of those steps
                // leaves the order open once the rollback runs.
                service.Finalizar(codPedido, param.FinalizacaoPedido).ThrowWhenFalse();
                serviceCom.GerenciarFilaFinalizacao(codPedido).ThrowWhenFalse();
                if (param.InserirMensagemNotificacao)
                {
                    var paramNotificacao = param.CriarMensagemNotificacao(AlteracoesPedido.Finalizacao);
                    paramNotificacao.Tipo = tipo;
                    serviceCom.CriarMensagemNotificacao(codPedido, paramNotificacao).ThrowWhenFalse();
                }
                #endregion
                // Método que gera exceção de teste quando ativado
                if (param.GerarExcecao)
                {
                    // This runs after every write, so turning it on sends the full set of changes
                    // through the rollback path.
                    GerarExcecaoInternal();
                }
                response = new SingleResponse<FinalizacaoVendaResp>(true, Resources.Services.PedidoServiceRes.PedidoFinalizadoComSucesso, retorno);
            }
            catch (ResponseException r)
            {
                Logger?.WriteResponse(r.Response);
                response = r.Response.ToSingleResponse<FinalizacaoVendaResp>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new SingleResponse<FinalizacaoVendaResp>(e);
            }
            finally
            {
                #region Fim da transação
                // nameTransaction is null when the failure happened before StartTransaction. In
                // that case nothing is committed or rolled back, and the connection is only
                // closed.
                if (nameTransaction != null)
                {
                    // Every exit from the try block assigns response, so it is never null when a
                    // transaction exists. Only a successful response commits. Any caught failure
                    // rolls back.
                    if (response.Success)
                    {
                        options.Unit.CommitTransaction(nameTransaction);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(nameTransaction);
                    }
                }
                #endregion
                // options is null if UnitUtils.Create threw, so the null-conditional call skips
                // the disconnect.
                options?.Disconnect();
            }
            return response;
        }
    }
}
