/*
 * Handles the delivery side of an order through the shared context Db. It reassigns the courier,
 * across the whole delivery group when the order belongs to one. It also fetches or creates and
 * saves the DELIVERY row, and moves it through status codes, stamping times and posting queue
 * messages. The Verificar methods check whether another process changed the status or courier.
 * Most public methods catch exceptions and return them as failed responses instead of throwing.
 * Status updates for group members call AtualizarStatusDelivery again with saving turned off, so
 * the outer call's single save covers them.
 */
#nullable enable
using CALVONO.Consumer.Data;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Consumer.Resources.Services;
using Consumer.Services.Config;
using Consumer.Services.FilaMensagem;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using FilaMensagemModels = Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.CommonObjects;
using CALVONO.Common;
using CALVONO.Common.Extensions;

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        /// <summary>
        /// Altera o entregador do pedido e, caso o pedido faça parte de um grupo de entrega,
        /// altera também o entregador dos demais pedidos do grupo
        /// </summary>
        public ExecutionResponse AlterarEntregador(
            int codigoPedido,
            int? codigoEntregador,
            AlteracaoEntregadorParam param)
        {
            ExecutionResponse response = null;
            bool pedidoEDelivery = false;
            // Records whether anything changed, so that SaveChanges runs only once at the end, and
            // only when needed.
            bool haAlteracao = false;
            // Collects errors from the courier app notifications. These errors never fail the
            // operation; they are returned on the response even when it succeeds.
            var mensagens = new List<string>();

            try
            {
                var resp = this.SelecionarPedido(codigoPedido);

                // A failed order lookup is passed back to the caller as the converted response,
                // and nothing is changed.
                if (!resp.Success)
                {
                    response = resp.ToExecutionResponse();
                    return response;
                }

                var pedido = resp.Model!; ;

                // An order counts as a delivery when NUMERO is zero. Only delivery orders get
                // group handling and app notification below.
                pedidoEDelivery = (pedido.NUMERO == 0);

                if (pedidoEDelivery)
                {
                    //verifica se o pedido é um grupo de entrega
                    //antes de trocar de entregador 
                    if ((pedido.CODIGOCOLABORADOR != codigoEntregador) &&
                        (pedido.PEDIDOGRUPOENTREGA != null &&
                        pedido.PEDIDOGRUPOENTREGA.GRUPOENTREGA.PEDIDOGRUPOENTREGA.Count > 1))
                    {
                        //pergunta se deseja alterar todos os 
                        var confirmarAlteracao = true;

                        // Without a callback, confirmation defaults to true, so the whole group is
                        // reassigned without asking.
                        if (param.PerguntaConfirmacao != null)
                            confirmarAlteracao = param.PerguntaConfirmacao.Invoke();

                        if (!confirmarAlteracao)
                        {
                            // Declining returns before any entity is touched, so nothing is saved.
                            response = new ExecutionResponse(false,
                                PedidoServiceRes.AlteracaoEntregadorCanceladaDevidoNaoConfirmacaoUsuario);
                            return response;
                        }

                        // Sets the courier on every order of the group, and this order too if it
                        // is in the group's list. It notifies the app for each one, whether or not
                        // InsereMensagemMudancaEntregador is set.
                        pedido.PEDIDOGRUPOENTREGA.GRUPOENTREGA.PEDIDOGRUPOENTREGA.ForEach(pe =>
                        {
                            pe.PEDIDOS.CODIGOCOLABORADOR = codigoEntregador;
                            var respmudancaentregadorapp = GerenciarMudancaEntregadorApp(pe.CODIGOPEDIDO, codigoEntregador);

                            if (!respmudancaentregadorapp.Success)
                            {
                                mensagens.Add(respmudancaentregadorapp.ErrorMessage!);
                            }
                        });

                        haAlteracao = true;
                    }
                }

                // Within one context EF returns the same instance for the same key. So if the
                // group loop already updated this order, this comparison is false and the app is
                // not notified a second time.
                if (pedido.CODIGOCOLABORADOR != codigoEntregador)
                {
                    pedido.CODIGOCOLABORADOR = codigoEntregador;
                    haAlteracao = true;

                    // The single-order app notice needs both the caller's flag and a delivery
                    // order.
                    if (param.InsereMensagemMudancaEntregador)
                    {
                        if (pedidoEDelivery)
                        {
                            var respmudancaentregadorapp = GerenciarMudancaEntregadorApp(codigoPedido, codigoEntregador);

                            if (!respmudancaentregadorapp.Success)
                            {
                                mensagens.Add(respmudancaentregadorapp.ErrorMessage!);
                            }
                        }
                    }
                }

                if (haAlteracao)
                {
                    // One save persists the group changes and this order's change together. The
                    // app notifications above were sent before this save, so a failing save still
                    // lands in the catch after they went out.
                    Db.SaveChanges();

                    response = new ExecutionResponse(true,
                        String.Format(PedidoServiceRes.PedidoAtribuidoParaEntregador, codigoPedido, codigoEntregador));
                }
                else
                {
                    response = new ExecutionResponse(true,
                        PedidoServiceRes.NenhumaAtualizacaoFoiRealizada);
                }

                response.ErrorMessages = mensagens;
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(false, ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Retorna um objeto de DELIVERY ou cria um novo caso o pedido ainda
        /// não exista. atualiza também o contato novo caso o codigo do cliente seja passado e
        /// o delivery esteja sem contato definido.
        /// </summary>
        public SingleResponse<DELIVERY> RetornarDelivery(int codigoPedido, int? codigoCliente)
        {
            SingleResponse<DELIVERY> response = null;

            try
            {
                // Find looks up by primary key, here the order code. It may return an entity
                // already tracked by the context.
                var model = Db.DELIVERY.Find(codigoPedido);

                if (model == null)
                {
                    // A missing row is created with a placeholder name and no contact. City and UF
                    // come from the configured parameters, with status "I" and delivery type 1. It
                    // is saved at once so the row exists even when no contact is set later.
                    model = new DELIVERY();
                    model.NOME = ConstantesPedido.NomeNaoInformado;
                    model.CODIGOPEDIDO = codigoPedido;
                    model.CODIGOCONTATO = null;
                    model.CIDADE = clsParametros.Cidade;
                    model.UF = clsParametros.Uf;
                    model.COMPLEMENTO = "";
                    model.REFERENCIA = "";
                    model.STATUS = "I";
                    model.CODIGOTIPOENTREGA = 1;

                    Db.DELIVERY.Add(model);
                    Db.SaveChanges();
                }
                else
                {
                    // Reload replaces any cached values with the stored row, so the caller sees
                    // current data.
                    Db.Entry(model).Reload();
                }

                // Examples: codigoCliente null becomes 0 and is skipped. A value of 15 with
                // CODIGOCONTATO null is written and saved. An existing contact is never
                // overwritten.
                if ((codigoCliente ?? 0) > 0 && model.CODIGOCONTATO == null)
                {
                    model.CODIGOCONTATO = codigoCliente;
                    Db.SaveChanges();
                }

                response = new SingleResponse<DELIVERY>(model);
            }
            catch (Exception e)
            {
                response = new SingleResponse<DELIVERY>(false, e.GetInnerMostExceptionMessage());
            }

            return response;
        }

        public SingleResponse<DELIVERY> SalvarDelivery(DELIVERY modelo)
        {
            SingleResponse<DELIVERY> response = null;

            try
            {
                //faz attach e marca como alterado se ja existir no banco, ou como novo
                if (Db.Entry(modelo).State == EntityState.Detached)
                {
                    // Only a detached entity is attached. A key query decides between Modified and
                    // Added. An entity the context already tracks skips this and just saves its
                    // tracked changes.
                    bool existeNoBanco = Db.DELIVERY.Any(d => d.CODIGOPEDIDO == modelo.CODIGOPEDIDO);
                    Db.DELIVERY.Attach(modelo);
                    Db.Entry(modelo).State = existeNoBanco ? EntityState.Modified : EntityState.Added;
                }

                Db.SaveChanges();
                // The same instance that was passed in is returned once the save succeeds.
                response = new SingleResponse<DELIVERY>(modelo);
            }
            catch (Exception ex)
            {
                response = new SingleResponse<DELIVERY>(false, ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Atualiza o status do pedido na entidade delivery
        /// Status: I = INICIADO, A = AGUARDANDO, P = EM PREPARO, S = SAIU, F = FINALIZADO
        /// </summary>
        public ExecutionResponse AtualizarStatusDelivery(
            int codigoPedido,
            string status,
            DateTime? momento,
            AtualizarStatusDeliveryParametros? atualizarParam = null)
        {
            ExecutionResponse response;
            // Stays null unless the status lands in one of the P, A, S or F branches. Null means
            // no queue message and the log path below.
            string? motivoFilaEntregador = null;
            // Group members are updated with this set to false, so the outer call performs the
            // only save.
            bool executarSaveChanges = true;
            bool houveAlteracaoStatus = false;
            bool atualizouPedidosOutrosDoGrupo = false;
            string? mensagemFinal = null;

            // One moment is shared by every timestamp set in this call.
            momento ??= DateTime.Now;

            try
            {
                if (atualizarParam != null)
                {
                    executarSaveChanges = atualizarParam.ExecutarSaveChanges;
                }

                // A failed lookup is returned converted. A missing delivery or order is thrown as
                // a rule exception, which the catch turns into an ErroAoAtualizarPedido response.
                var resp = SelecionarDelivery(codigoPedido);

                if (!resp.Success)
                {
                    response = resp.ToExecutionResponse();
                    return response;
                }

                var delivery = resp.Model;

                if (delivery == null)
                {
                    throw new RuleValidationException(
                        String.Format(PedidoServiceRes.DeliveryPedidoNaoLocalizado, codigoPedido));
                }

                if (delivery.PEDIDOS == null)
                {
                    throw new RuleValidationException(
                        String.Format(PedidoServiceRes.PedidoNaoLocalizado, codigoPedido));
                }

                //alteração apenas se for diferente do status atual
                if (delivery.STATUS != status)
                {
                    // Only a real change counts here. Calling again with the same status still
                    // runs the timestamp and queue steps below.
                    houveAlteracaoStatus = true;

                    //altera o status
                    delivery.STATUS = status;

                    //Verifica se o respectivo pedido é um grupo de entrega
                    //Executa o status para os demais pedidos do grupo
                    if (delivery!.STATUS == "S" && delivery.PEDIDOS.PEDIDOGRUPOENTREGA != null)
                    {
                        // Runs only when the new status is S and the order is in a group. It runs
                        // before this call's save, so the nested calls' changes are persisted by
                        // that save. Any queue messages they post go out earlier.
                        atualizouPedidosOutrosDoGrupo = ConfirmarAndAlterarOutrosPedidos(delivery, atualizarParam);
                    }
                }

                // sendo preparado
                if (delivery.STATUS == "P")
                {
                    // Each timestamp is filled only when empty, so the first moment wins. Example:
                    // P at 10:00 and again at 10:05 keeps 10:00. A repeated call can still fill a
                    // missing time.
                    motivoFilaEntregador = FilaMensagemModels.OpcoesFilaEntregador.PedidoEnvio;

                    //seta a hora em que o pedido começou a ser preparado caso ainda não 
                    //tenha sido informado o horário
                    if (delivery.PREPAROINICIADOEM == null)
                    {
                        delivery.PREPAROINICIADOEM = momento;
                    }
                }
                // pronto para retirada
                else if (delivery.STATUS == "A")
                {
                    motivoFilaEntregador = FilaMensagemModels.OpcoesFilaEntregador.PedidoEnvio;

                    //seta a hora em que o pedido ficou pronto 
                    if (delivery.PRONTOPARARETIRADAEM == null)
                    {
                        delivery.PRONTOPARARETIRADAEM = momento;
                    }
                }
                // saiu para entrega
                else if (delivery.STATUS == "S")
                {
                    motivoFilaEntregador = FilaMensagemModels.OpcoesFilaEntregador.PedidoEnvio;

                    //seta a hora em que o pedido saiu para entrega
                    if (delivery.SAIUENTREGAEM == null)
                    {
                        delivery.SAIUENTREGAEM = momento;
                    }
                }
                // finalizado
                else if (delivery.STATUS == "F")
                {
                    motivoFilaEntregador = FilaMensagemModels.OpcoesFilaEntregador.PedidoFinalizacao;

                    //seta a hora em que o pedido foi entregue
                    if (delivery.ENTREGUEEM == null)
                    {
                        delivery.ENTREGUEEM = momento;
                    }
                }

                // Skipped for group members, whose changes are saved by the calling update.
                if (executarSaveChanges)
                {
                    Db.SaveChanges();
                }

                // Fetched whether or not a queue reason was set, because it gates both the queue
                // messages and the log path.
                var respCfgApp = srvConfiguracao.ObterConfiguracoesAppEntregador();

                if (motivoFilaEntregador != null)
                {
                    if (respCfgApp.Model?.Ativo ?? false)
                    {
                        //um delivery independente do cliente pode não ter endereço, 
                        //nestes casos, prefere-se não enviar para a fila do App 
                        if (delivery.CODIGOTIPOENTREGA == 1)
                        {
                            // With no parameters the message is always inserted. Otherwise
                            // InsereMensagemFila decides.
                            if (atualizarParam == null || atualizarParam.InsereMensagemFila)
                            {
                                var objPedidoMudanca = new FilaMensagem.PedidoMudanca(codigoPedido);

                                // P, A and S report a dispatch. F reports a finalization.
                                if (motivoFilaEntregador == FilaMensagemModels.OpcoesFilaEntregador.PedidoEnvio)
                                {
                                    srvFila.ReportarEnvioPedido(objPedidoMudanca);
                                }
                                else if (motivoFilaEntregador == FilaMensagemModels.OpcoesFilaEntregador.PedidoFinalizacao)
                                {
                                    srvFila.ReportarFinalizacaoPedido(objPedidoMudanca);
                                }
                            }
                        }
                        else
                        {
                            //gera mensagem de informação para o usuário
                            //caso não seja realizado o envio
                            var messageInfoNaoEnviado = String.Format(PedidoServiceRes.PedidoNaoConfiguradoEntregaEndereco, codigoPedido);

                            Logger?.WriteInfo(messageInfoNaoEnviado);
                        }
                    }

                    // The online-order sync runs whenever a queue reason exists, whether or not
                    // the courier app is active.
                    if (delivery.PEDIDOS != null &&
                        VerificarPedidoOnline(delivery.PEDIDOS.CODIGOPEDIDOORIGEM))
                    {
                        var objPedidoMudanca = new FilaMensagemModels.FilaPedidoOnlineMudanca(codigoPedido, FilaMensagemModels.TiposMudancaPedidoFila.PedidoSincronizacao);
                        srvFila.ReportarEnvioPedidoOnline(objPedidoMudanca);
                    }

                }
                else if (respCfgApp.Model?.Ativo ?? false) //gera informação no log de msg que não gerou item na fila do APP entregador
                {
                    // Wrapped in its own try, so a formatting or logging failure cannot fail a
                    // status update that has already run.
                    try
                    {
                        var msgLog = 
                            $"Pedido {codigoPedido}, status '{delivery.STATUS}' não gerou item na fila: " +
                            $"(início: {delivery.PREPAROINICIADOEM}), (retirada: {delivery.PRONTOPARARETIRADAEM}), " +
                            $"(saída: {delivery.SAIUENTREGAEM}), (entrega: {delivery.ENTREGUEEM})";

                        Logger?.WriteInfo(msgLog);
                    }
                    catch (Exception exFormatacao)
                    {
                        var msgErroLog = string.Format("Pedido {0}: erro na formatação da mensagem", codigoPedido);

                        Logger?.WriteError(exFormatacao, msgErroLog);
                    }
                }

                if (houveAlteracaoStatus)
                {
                    mensagemFinal = string.Format(PedidoServiceRes.PedidoXStatus, codigoPedido, status);

                    // The group note is added only when ConfirmarAndAlterarOutrosPedidos updated
                    // at least one member.
                    if (atualizouPedidosOutrosDoGrupo)
                        mensagemFinal += "\n\nPor fazer parte de um grupo, os pedidos do grupo também foram atualizados.";
                }
                else
                {
                    mensagemFinal = string.Format(
                        PedidoServiceRes.StatusPedidoAtualizadoComSucesso, codigoPedido, status);
                }

                Logger?.WriteInfo(mensagemFinal);

                response = new ExecutionResponse(true, mensagemFinal);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                // The exception is logged first, then wrapped with a message naming the order.
                response = new ExecutionResponse(ex,
                    String.Format(PedidoServiceRes.ErroAoAtualizarPedido, codigoPedido));
            }

            return response;
        }

        /// <summary>
        /// Atualiza outros pedidos tambem caso seja uma entrega. isto acontece 
        /// quando temos mais de um pedido para uma mesma entrega, como nos grupos de entrega
        /// </summary>
        private bool ConfirmarAndAlterarOutrosPedidos(
            DELIVERY delivery,
            AtualizarStatusDeliveryParametros? parametros)
        {
            // Callers reach this only after checking that PEDIDOGRUPOENTREGA is not null.
            var grupoEntrega = delivery.PEDIDOS!.PEDIDOGRUPOENTREGA.GRUPOENTREGA;
            bool atualizou = false;

            //verifica se o pedido faz parte de um grupo de entrega and
            //se tratando de uma entrega, se o grupo possui mais de um pedido
            if (grupoEntrega.PEDIDOGRUPOENTREGA.Count > 1 &&
                parametros?.ConfirmarAlteracaoGrupo != null &&
                parametros.ConfirmarAlteracaoGrupo.Invoke())
            {
                // The nested calls do not save; the outer AtualizarStatusDelivery saves once for
                // the whole group.
                AtualizarStatusDeliveryParametros paramAtualizarStatusGrupo =
                    new AtualizarStatusDeliveryParametros()
                    {
                        ExecutarSaveChanges = false
                    };

                // Iterates every member, this order included. A member whose loaded delivery
                // already shows the new status gets no status change in its nested call.
                foreach (var pedidoGrupo in delivery.PEDIDOS.PEDIDOGRUPOENTREGA.GRUPOENTREGA.PEDIDOGRUPOENTREGA)
                {
                    var respAtualizaStatusDelivery =
                        AtualizarStatusDelivery(pedidoGrupo.CODIGOPEDIDO, delivery.STATUS, null, paramAtualizarStatusGrupo);

                    if (!respAtualizaStatusDelivery.Success)
                    {
                        // The first failing member aborts the loop. The exception is caught by the
                        // calling AtualizarStatusDelivery and becomes its failed response.
                        throw new Exception(string.Format(
                            PedidoServiceRes.ImpossivelAlterarStatusPedido, pedidoGrupo.CODIGOPEDIDO));
                    }

                    atualizou = true;
                }
            }

            return atualizou;
        }

        /// <summary>
        /// Define o código interno que deve ser passado nas integrações
        /// </summary>
        public ExecutionResponse AtribuirIdSmartDelivery(int codigoPedido, string idIntegracao)
        {
            ExecutionResponse response = null;

            // A failed lookup is returned as the converted response.
            var resp = SelecionarDelivery(codigoPedido);

            if (!resp.Success)
            {
                response = resp.ToExecutionResponse();
                return response;
            }

            DELIVERY? delivery = resp.Model;

            try
            {
                // A successful lookup with no model is thrown and caught below, giving an
                // ErroAoAtribuirIDPedido response.
                if (delivery == null)
                {
                    throw new ResponseException(
                        String.Format(PedidoServiceRes.DeliveryPedidoNaoLocalizado, codigoPedido));
                }

                // Overwrites any identifier already stored for this delivery.
                delivery.IDENTIFICADORAPP = idIntegracao;

                Db.SaveChanges();

                response = new ExecutionResponse(
                    true,
                    string.Format(PedidoServiceRes.DeliveryPedidoAtualizadoComIdentificador, codigoPedido, idIntegracao));
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex,
                    String.Format(PedidoServiceRes.ErroAoAtribuirIDPedido, codigoPedido));
            }

            return response;
        }

        /// <summary>
        /// Maps a status code to a user-facing label; an unknown or null code gives "Nenhum". Here
        /// it is used only by VerificarAlteracaoStatus for its question text.
        /// </summary>
        private string RetornarDescricaoStatusDelivery(string status)
        {
            string result = "Nenhum";
            switch (status)
            {
                case "I":
                    result = "Aberto";
                    break;
                case "P":
                    result = "Em Preparo";
                    break;
                case "A":
                    result = "Pronto / Para Retirar";
                    break;
                case "S":
                    result = "Saiu para Entrega";
                    break;
                case "F":
                    result = "Finalizado / Entregue";
                    break;
            }
            return result;
        }

        #region VerificarAlteraçoes

        /// <summary>
        /// Compares the status the caller last saw with the stored one, so the caller can ask the
        /// user before overwriting a change made elsewhere.
        /// </summary>
        public SingleResponse<PerguntaVerificacaoOriginal<string>> VerificarAlteracaoStatus(int codPedido, string statusDeliveryOriginal)
        {
            try
            {
                var delivery = Db.DELIVERY.Find(codPedido);

                if (delivery == null)
                {
                    throw new ResponseException(string.Format(
                        PadraoRes.NaoLocalizado, codPedido));
                }

                // Find may return a tracked entity holding older values. Without the Reload, a
                // change made by another process would not be seen.
                Db.Entry(delivery).Reload();

                var result = new PerguntaVerificacaoOriginal<string>();

                // No difference returns a fresh result object with nothing set.
                if (delivery.STATUS == statusDeliveryOriginal)
                {
                    return new SingleResponse<PerguntaVerificacaoOriginal<string>>(result);
                }

                // Example: original "P" and stored "S" give ValorArmazenado "S" and a message with
                // "Saiu para Entrega".
                string statusDeliveryAtunalizado = RetornarDescricaoStatusDelivery(delivery.STATUS);
                result.ValorArmazenado = delivery.STATUS;
                result.ExibirPergunta = true;
                result.MensagemPergunta = string.Format(
                    PedidoServiceRes.PedidoComStatusAtualizadoPorOutroProcesso, codPedido, statusDeliveryAtunalizado);

                return new SingleResponse<PerguntaVerificacaoOriginal<string>>(result);               
            }
            catch (Exception ex)
            {
                return new SingleResponse<PerguntaVerificacaoOriginal<string>>(ex);
            }
        }

        public SingleResponse<PerguntaVerificacaoOriginal<int?>> VerificarAlteracaoEntregador(int codPedido, int? codEntregadorOriginal)
        {
            try
            {
                var pedido = Db.PEDIDOS.Find(codPedido);

                if (pedido == null)
                {
                    throw new ResponseException(
                        string.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                Db.Entry(pedido).Reload();

                var result = new PerguntaVerificacaoOriginal<int?>();

                // A stored null courier is treated as no change, even when the caller had one.
                if (pedido.CODIGOCOLABORADOR == null || pedido.CODIGOCOLABORADOR == codEntregadorOriginal)
                {
                    return new SingleResponse<PerguntaVerificacaoOriginal<int?>>(result);
                }

                string entregadorAtualizado = "N/D";

                if (pedido.CODIGOCOLABORADOR != null)
                {
                    // A courier code with no matching contact makes the NOME access throw. The
                    // catch returns that as a failed response.
                    entregadorAtualizado = Db.CONTATOS.Find(pedido.CODIGOCOLABORADOR).NOME;
                }

                // The stored courier code goes back to the caller, and the contact's name is used
                // in the question text.
                result.ValorArmazenado = pedido.CODIGOCOLABORADOR;
                result.ExibirPergunta = true;
                result.MensagemPergunta = string.Format(
                    PedidoServiceRes.PedidoComEntregadorAtualizadoPorOutroProcesso, codPedido, entregadorAtualizado);

                return new SingleResponse<PerguntaVerificacaoOriginal<int?>>(result);
            }
            catch (Exception ex)
            {
                return new SingleResponse<PerguntaVerificacaoOriginal<int?>>(ex);
            }
        }

        #endregion
    }
}
