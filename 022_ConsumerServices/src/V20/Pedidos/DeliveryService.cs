/*
 * Keeps the DELIVERY record attached to each order: it creates the record, changes its status,
 * links and unlinks client and address data, sets the delivery type, notes and schedule, and
 * checks and applies delivery fees. Every public method follows the same pattern: load rows
 * through the Options.Unit repositories, change fields, call Modify, and turn any exception into a
 * failed response instead of letting it escape. A ResponseException hands back the response it
 * carries, and any other exception is wrapped. Status changes enter through AtualizarStatus. It
 * calls AtualizarStatusPedidoInterno, which stamps the time the order first reached each status
 * and, when the status really changed, logs the change and queues messages through two helper
 * services. The smart delivery configuration then decides whether the change is copied to the
 * other orders of the same delivery group. The two helper services are assigned only in
 * Inicializar, so that must run before any status update.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects;
using Consumer.Services.Extensoes;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using System;
using System.Collections.Generic;
using CALVONO.Common;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Services.V20.Pedidos.Mappers;
using CALVONO.Common.Extensions;
using Consumer.Resources.Services;
using Consumer.Abstractions.Data.V2.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using System.Linq;
using System.Threading.Tasks;
using Consumer.Services.Contato;

namespace Consumer.Services.V20.Pedidos
{
    public partial class DeliveryService : ServiceUnit, IDeliveryService
    {
        /// <summary>
        /// Used only when a status really changes and param.InserirMensagem is set. It stays null
        /// until Inicializar assigns it, and also stays null if SrvFactory is null at that point.
        /// </summary>
        private IComumPedidoService srvComumPedido;
        /// <summary>
        /// Reports online orders and inserts bot status entries after a real status change. It is
        /// assigned in Inicializar under the same rule as the field above.
        /// </summary>
        private IFilaMensagemService srvFilaMensagem;

        /// <summary>
        /// Builds the detail text for the "status updated" alert. The text always carries order,
        /// status, moment and operation type. Local operations add who made the change, other
        /// operations add where it came from, and the origin label always comes last.
        /// </summary>
        private string CriarTextoLog(int codPedido, AtualizacaoStatusParam param, DateTime momento, int? codgrupo)
        {
            var log = new System.Text.StringBuilder();

            log.Append(string.Format("Pedido: {0} - Status: {1} - Momento: {2} - Tipo: {3}", codPedido, param.Status, momento, param.TipoOperacao));

            // Local operations record the user code and, when present, the station name. Every
            // other operation type records OrigemOperacao instead.
            if (param.TipoOperacao == TiposOperacao.Local)
            {
                log.Append(string.Format(" - CodigoUsuario: {0}", param.CodigoUsuario));
                // Both null and empty station names add nothing, so no dangling " - Estação: "
                // appears.
                if (!string.IsNullOrEmpty(param.NomeEstacao))
                {
                    log.Append(" - Estação: " + param.NomeEstacao);
                }
            }
            else
            {
                log.Append(string.Format(" - OrigemOperacao: {0}", param.OrigemOperacao));
            }

            // Direct status calls pass null here, so the group only shows in alerts written for
            // sibling orders updated through group replication.
            if (codgrupo.HasValue)
            {
                log.Append(string.Format(" - Grupo: {0}", codgrupo));
            }

            log.Append(" - Origem: (" + param.RotuloOrigem + ")");

            return log.ToString();
        }

        /// <summary>
        /// Applies one status to one order and returns Model = true only when the stored status
        /// actually differs from the new one. Re-sending the same status returns false, but it
        /// still fills any missing timestamp and still calls Modify. Failures come back as
        /// unsuccessful responses, and callers rely on ThrowWhenFalse to abort.
        /// </summary>
        private SingleResponse<bool> AtualizarStatusPedidoInterno(int codPedido, AtualizacaoStatusParam param, int? codgrupo)
        {
            SingleResponse<bool> resp;
            bool alterado = false;
            // This default is always replaced below, either by param.Momento or by the database
            // server time.
            DateTime momento = DateTime.Now;
            bool gerarFilaV2 = false;
            try
            {
                // A missing record becomes a RuleValidationException, which the catch below turns
                // into a failed SingleResponse<bool>.
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                //Verificar se é um novo status se sim persita
                if (delivery.STATUS != param.Status)
                {
                    // Only a real change sets alterado. When the same status is re-applied, the
                    // detailed log, the message queue and online reporting below are all skipped.
                    alterado = true;
                    delivery.STATUS = param.Status;
                }

                // define o momento
                if (param.Momento.HasValue)
                    momento = param.Momento.Value;
                else
                    momento = Options.Unit.Db.ObterDataHoraServidor();

                // This short alert is written on every call, changed or not. The detailed alert
                // further down is written only on a real change.
                Logger?.WriteAlert(string.Format("Pedido: {0} - Status: {1} - Momento: {2}", codPedido, param.Status, momento), null);

                //Para status diferente de pendente, gravar o horario que saiu do status pendente
                if (delivery.STATUS == "P")
                {
                    // Each timestamp is written only the first time the order is seen in that
                    // status. A later repeat, or a return to the same status, keeps the original
                    // moment.
                    if(!delivery.PREPAROINICIADOEM.HasValue)
                        delivery.PREPAROINICIADOEM = momento;
                }
                else if (delivery.STATUS == "A")
                {
                    if(!delivery.PRONTOPARARETIRADAEM.HasValue)
                        delivery.PRONTOPARARETIRADAEM = momento;
                    // On "A" the bot status entry is flagged only for delivery types other than
                    // EntregaTipos.DELIVERY. On "S" it is flagged only for DELIVERY. For example,
                    // a non-DELIVERY order is flagged on reaching "A", while a DELIVERY order is
                    // flagged only on reaching "S".
                    if (delivery.CODIGOTIPOENTREGA != (int)EntregaTipos.DELIVERY)
                    {
                        gerarFilaV2 = true;
                    }
                }
                else if (delivery.STATUS == "S")
                {
                    if (!delivery.SAIUENTREGAEM.HasValue)
                        delivery.SAIUENTREGAEM = momento;
                    if (delivery.CODIGOTIPOENTREGA == (int)EntregaTipos.DELIVERY)
                    {
                        gerarFilaV2 = true;
                    }
                }
                else if (delivery.STATUS == "F")
                {
                    if(!delivery.ENTREGUEEM.HasValue)
                        delivery.ENTREGUEEM = momento;
                    // The "F" status flags the bot status entry for every delivery type.
                    gerarFilaV2 = true;
                }

                // Modify runs even when nothing changed, because the timestamp fields above may
                // still have been filled in.
                Options.Unit.Delivery.Modify(delivery);

                if (alterado)
                {
                    string log = CriarTextoLog(codPedido, param, momento, codgrupo);
                    Logger?.WriteAlert(PedidoServiceRes.StatusPedidoAtualizado + ": " + log, null);

                    if (param.InserirMensagem)
                    {
                        // This queue step runs only on request, while the online reporting below
                        // depends only on the order's origin.
                        srvComumPedido.GerenciarFilaStatus(codPedido, param.Status).ThrowWhenFalse();
                    }

                    // Without the loaded PEDIDOS row there is no origin code to check, so online
                    // reporting is skipped.
                    if (delivery.PEDIDOS != null)
                    {
                        // Orders whose origin code is 4, 6 or 7 are reported on every real change.
                        // They get a bot status entry only when one of the branches above set
                        // gerarFilaV2.
                        if (VerificarPedidoOnline(delivery.PEDIDOS.CODIGOPEDIDOORIGEM))
                        {
                            srvFilaMensagem.ReportarEnvioPedidoOnline(codPedido).ThrowWhenFalse();
                            if (gerarFilaV2)
                            {
                                srvFilaMensagem.InserirBotStatus(codPedido, delivery.STATUS).ThrowWhenFalse();
                            }
                        }
                    }

                }

                // Model carries the "changed" flag that AtualizarStatus uses to decide whether
                // group replication runs.
                resp = new SingleResponse<bool>();
                resp.Model = alterado;
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                // Keeps the message from the carried response while converting it to the bool
                // response type this method returns.
                resp = e.Response.ToSingleResponse<bool>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new SingleResponse<bool>(e);
            }

            return resp;
        }

        /// <summary>
        /// Public entry point for a status change. Own-order failures stop everything before the
        /// group is touched. Sibling orders are updated through AtualizarStatusPedidoInterno with
        /// the group code, and that path never re-enters group replication, so there is no
        /// recursion.
        /// </summary>
        public IExecutionResponse AtualizarStatus(int codPedido, AtualizacaoStatusParam param)
        {
            IExecutionResponse resp;
            try
            {
                var respAcao = AtualizarStatusPedidoInterno(codPedido, param, null);
                // Throws the failed response so the catch below returns it unchanged and no
                // sibling is updated.
                respAcao.ThrowWhenFalse();

                string message;

                // Replication runs only on a real change, so re-sending the current status leaves
                // the rest of the group alone.
                if (respAcao.Model)
                {
                    SmartDeliveryConfig smartRules = ConfiguracaoFlyweight.GetSmartDeliveryConfig(true);
                    // Both the global smart delivery switch and the caller's ReplicarNoGrupo flag
                    // must be true before any sibling is updated.
                    if (smartRules.Ativo && param.ReplicarNoGrupo)
                    {
                        // AvancarStatusGrupoPedidoInterno copies only "P", "A" and "S", and only
                        // to siblings behind the new status in the sequence I, P, A, S, F. For
                        // example, when an order moves to "A", a sibling at "P" moves to "A" and a
                        // sibling at "S" stays where it is. "I" and "F" are never copied.
                        if (smartRules.VersaoV2)
                        {
                            AvancarStatusGrupoPedidoInterno(codPedido, param).ThrowWhenFalse();
                        }
                        else if (param.Status == "S")
                        {
                            AtualizarStatusGrupoPedidoInterno(codPedido, param).ThrowWhenFalse();
                        }
                    }

                    // The message resource depends on whether the status actually changed. The
                    // order code and the new status fill the format in both cases.
                    message = string.Format(PedidoServiceRes.PedidoXStatus, codPedido, param.Status);
                }
                else
                {
                    message = string.Format(PedidoServiceRes.StatusPedidoAtualizadoComSucesso, codPedido, param.Status);
                }

                resp = new ExecutionResponse(true, message);
            }
            catch (ResponseException e)
            {
                // Logs the carried response instead of the exception, then returns that response
                // to the caller as is.
                Logger?.WriteResponse(e.Response);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// Must be called before AtualizarStatus. The helper services are created here from the
        /// same Options, so they share this service's unit.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            this.srvComumPedido = this.SrvFactory?.CriarComumPedidoService(this.Options);
            this.srvFilaMensagem = this.SrvFactory?.CriarFilaMensagemService(this.Options);
        }

        public SingleResponse<DeliveryDto> Selecionar(int codPedido)
        {
            try
            {
                // Selecionar fails for unknown orders and otherwise returns the record as mapped
                // by MapperDelivery.
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);

                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                var deliveryDto = MapperDelivery.Map(delivery);

                return new SingleResponse<DeliveryDto>(deliveryDto);
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                return e.Response.ToSingleResponse<DeliveryDto>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<DeliveryDto>(e);
            }
        }

        /// <summary>
        /// Returns records that have an app identifier, a status of "P" or "S" and delivery type
        /// code 1. Each record is reduced to the app identifier, the status and the courier's app
        /// identifier.
        /// </summary>
        public ListResponse<PedidoAppEntregadorModel> ListarPedidosIntegrados()
        {
            ListResponse<PedidoAppEntregadorModel> resp;
            try
            {
                // The filter is passed to the repository Select, so only matching records are
                // materialized.
                var options = new EFSelectParam<DELIVERY>
                {
                    Filter = r => r.IDENTIFICADORAPP != null && (r.STATUS == "P" || r.STATUS == "S") && r.CODIGOTIPOENTREGA == 1
                };
                var registros = Options.Unit.Delivery.Select(options);
                var pedidos = new List<PedidoAppEntregadorModel>();
                foreach ( DELIVERY registro in registros)
                {
                    PedidoAppEntregadorModel model = new PedidoAppEntregadorModel
                    {
                        IdentificadorApp = registro.IDENTIFICADORAPP,
                        Status = registro.STATUS,
                        EntregadorId = registro.PEDIDOS?.CONTATOSCOLABORADOR?.ENTREGADOR?.IDENTIFICADORAPP
                    };
                    pedidos.Add(model);
                }

                // An empty match produces a successful response with an empty list.
                resp = new ListResponse<PedidoAppEntregadorModel>(pedidos);
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response.ToListResponse<PedidoAppEntregadorModel>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ListResponse<PedidoAppEntregadorModel>(e);
            }

            return resp;
        }

        /// <summary>
        /// Cria o registro de delivery para o pedido informado se o mesmo não existir.
        /// Quando o cliente do pedido (<c>PEDIDOS.CODIGOCONTATOCLIENTE</c>) está preenchido,
        /// o delivery já é criado com os dados do cliente.
        /// </summary>
        /// <param name="codPedido">Código do pedido.</param>
        /// <returns>Resposta de execução.</returns>
        public IExecutionResponse Criar(int codPedido)
        {
            IExecutionResponse resp;
            try
            {
                // Creation is not idempotent: a second call for the same order fails with an
                // "already exists" rule error.
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);

                if (delivery != null)
                {
                    throw new RuleValidationException($"Item {codPedido} já existe.");
                }

                PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido);
                if (pedido == null)
                {
                    throw new RuleValidationException($"Pedido {codPedido} não existe.");
                }

                CONTATOS contato = null;
                // The is int test succeeds only when the nullable client code has a value. A code
                // that points to no contact fails here, before anything is added.
                if (pedido.CODIGOCONTATOCLIENTE is int)
                {
                    contato = Options.Unit.Contato.Find(pedido.CODIGOCONTATOCLIENTE.ToInt32());
                    if (contato == null)
                    {
                        throw new RuleValidationException($"Contato {pedido.CODIGOCONTATOCLIENTE} não existe.");
                    }
                }

                // New records always start at status "I" with type DELIVERY. Client fields come
                // from the contact or stay null when there is none, and the address text fields
                // start empty.
                delivery = new DELIVERY
                {
                    CODIGOPEDIDO = codPedido,
                    STATUS = "I",
                    CODIGOTIPOENTREGA = (int)EntregaTipos.DELIVERY,
                    CODIGOCONTATO = contato?.CODIGO,
                    FONEPRINCIPAL = contato?.FONEPRINCIPAL,
                    FONECELULAR = contato?.FONECELULAR,
                    NOME = contato?.NOME,
                    CIDADE = "",
                    UF = "",
                    COMPLEMENTO = "",
                    REFERENCIA = ""
				};

                // The record is added first because the address step below loads it again by order
                // code through Find.
                Options.Unit.Delivery.Add(delivery);

                // An address is linked automatically only when the contact has exactly one. Zero
                // addresses, several addresses or no contact leave the address fields empty.
                if (contato != null && contato.ENDERECOS?.Count == 1)
                {
                    ENDERECO endereco = contato.ENDERECOS.FirstOrDefault();
                    VincularEndereco(codPedido, endereco.CODIGO).ThrowWhenFalse();
                    // VincularEndereco does not touch the fee code, so it is copied from the
                    // address here and stored with a second Modify.
                    delivery.CODIGOTAXAENTREGA = endereco.CODIGOTAXAENTREGA;
                    Options.Unit.Delivery.Modify(delivery);
                }

                resp = new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                // Errors come back typed as SingleResponse<DeliveryDto>, while success is a plain
                // ExecutionResponse. Both satisfy IExecutionResponse.
                resp = e.Response.ToSingleResponse<DeliveryDto>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new SingleResponse<DeliveryDto>(e);
            }

            return resp;
        }

        /// <summary>
        /// Atualiza o Cliente do pedido de delivery
        /// </summary>
        /// <param name="codPedido"></param>
        /// <param name="codCliente"></param>
        /// <returns></returns>
        public IExecutionResponse VincularCliente(int codPedido, int codCliente)
        {
            IExecutionResponse resp;
            try
            {
                // The contact is checked before the delivery record, so an unknown client is
                // reported even when the order is also unknown.
                CONTATOS contato = Options.Unit.Contato.Find(codCliente);
                if (contato is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codCliente));
                }

                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                // Copies the client's identity and phone data over whatever was stored before.
                delivery.CODIGOCONTATO = contato.CODIGO;
                delivery.NOME = contato.NOME;
                delivery.FONEPRINCIPAL = contato.FONEPRINCIPAL;
                delivery.FONECELULAR = contato.FONECELULAR;
                delivery.FONERECADOS = contato.FONERECADOS;
                delivery.CNPJOUCPF = contato.CNPJOUCPF;
                delivery.RGOUIE = contato.RGOUIE;

                // Address fields are cleared so an address from the previous client does not stay
                // linked. CODIGOTAXAENTREGA is left as it was.
                delivery.CODIGOENDERECO = null;
                delivery.ENDERECO = "";
                delivery.NUMERO = "";
                delivery.COMPLEMENTO = "";
                delivery.REFERENCIA = "";
                delivery.BAIRRO = "";
                delivery.CIDADE = "";
                delivery.UF = "";
                delivery.CEP = "";

                Options.Unit.Delivery.Modify(delivery);
                resp = new ExecutionResponse();
                Logger?.WriteAlert($"Alteração do cliente do delivery {codPedido}");
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// Desvincula o cliente do pedido de delivery e limpa os dados de endereço
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public IExecutionResponse DesvincularCliente(int codPedido)
        {
            IExecutionResponse resp;
            try
            {
                // Unlike VincularCliente, this also clears the fee code, and it sets the name to
                // ConstantesPedido.NomeNaoInformado instead of an empty string.
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                delivery.CODIGOCONTATO = null;
                delivery.NOME = ConstantesPedido.NomeNaoInformado;
                delivery.FONEPRINCIPAL = "";
                delivery.FONERECADOS = "";
                delivery.FONECELULAR = "";
                delivery.CNPJOUCPF = "";
                delivery.RGOUIE = "";

                // Clearing the fee code means a later AtribuirValorTaxaEntrega sets the order's
                // delivery value to 0.
                delivery.CODIGOTAXAENTREGA = null;

                delivery.CODIGOENDERECO = null;
                delivery.ENDERECO = "";
                delivery.NUMERO = "";
                delivery.COMPLEMENTO = "";
                delivery.REFERENCIA = "";
                delivery.BAIRRO = "";
                delivery.CIDADE = "";
                delivery.UF = "";
                delivery.CEP = "";

                Options.Unit.Delivery.Modify(delivery);
                resp = new ExecutionResponse();
                Logger?.WriteAlert($"Alteração do cliente do delivery {codPedido}");
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// Atualiza o Endereço do pedido de delivery
        /// </summary>
        /// <param name="codPedido"></param>
        /// <param name="codEndereco"></param>
        /// <returns></returns>
        public IExecutionResponse VincularEndereco(int codPedido, int codEndereco)
        {
            IExecutionResponse resp;
            try
            {
                // The address is checked before the delivery record. Only address text and
                // CODIGOENDERECO are copied, and the fee code stays unchanged.
                ENDERECO endereco = Options.Unit.Endereco.Find(codEndereco);
                if (endereco is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codEndereco));
                }

                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                delivery.CODIGOENDERECO = endereco.CODIGO;
                // The address's LOGRADOURO field is stored in the record's ENDERECO column.
                delivery.ENDERECO = endereco.LOGRADOURO;
                delivery.NUMERO = endereco.NUMERO;
                delivery.COMPLEMENTO = endereco.COMPLEMENTO;
                delivery.REFERENCIA = endereco.REFERENCIA;
                delivery.BAIRRO = endereco.BAIRRO;
                delivery.CIDADE = endereco.CIDADE;
                delivery.UF = endereco.UF;
                delivery.CEP = endereco.CEP;

                Options.Unit.Delivery.Modify(delivery);

                resp = new ExecutionResponse();

                Logger?.WriteAlert($"Vinculação do endereço no delivery {codPedido}");
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// Decides whether the fee currently stored on the delivery still matches the address. It
        /// first loads the address through the contact service, then looks up a fee by CEP or
        /// mapping. A failed lookup is only logged at this point, because the address's own fee
        /// code may still serve.
        /// </summary>
        public async Task<SingleResponse<VerificacaoTaxaModel>> VerificarTaxaEntregaAsync(int codPedido, int codEndereco, bool forcarAtualizacao)
        {
            SingleResponse<VerificacaoTaxaModel> resp;
            try
            {
                ContatoService srvContato = SrvCreator.CriarContatoService();
                SingleResponse<Consumer.Services.Contato.Endereco> respEndereco = srvContato.SelecionarEndereco(codEndereco);
                // Wraps the failed address response in a ResponseException so the catch returns it
                // as this method's response.
                if (!respEndereco.Success)
                {
                    throw new ResponseException(respEndereco);
                }

                SingleResponse<CALVONO.Common.Services.AreaEntrega.ITaxaEntrega> respTaxa = await SrvCreator
                    .CriarTaxaEntregaService()
                    .LocalizarPorCepOuMapeamentoAsync(respEndereco.Model, forcarAtualizacao);

                if (!respTaxa.Success)
                {
                    Logger?.WriteAlert($"Taxa de entrega não localizada para o endereço {codEndereco} do pedido {codPedido}: {respTaxa.ErrorMessage}");
                }

                var model = new VerificacaoTaxaModel { Resultado = ResultadosVerificacaoTaxaEntrega.OK };

                // A missing fee model or one with Codigo 0 both count as "no fee found". It is an
                // error only when the address has no usable fee code either (null or 0).
                if (respTaxa.Model is null || respTaxa.Model?.Codigo == 0)
                {
                    //Sem taxa localizada e sem mapeamento no endereco, nao ha taxa a aplicar: necessaria ação do usuario
                    if ((respEndereco.Model?.CodigoTaxaEntrega == null) || (respEndereco.Model?.CodigoTaxaEntrega == 0))
                    {
                        // The lookup's error text is shown only when the lookup failed without an
                        // exception and left a non-blank message. Otherwise the generic resource
                        // message is used.
                        var detalheTaxa = respTaxa.Exception == null ? respTaxa.ErrorMessage?.Trim() : null;
                        model.Resultado = ResultadosVerificacaoTaxaEntrega.Erro;
                        model.Mensagem = string.IsNullOrWhiteSpace(detalheTaxa)
                            ? TaxaEntregaServiceRes.TaxaNaoLocalizadaParaEndereco
                            : string.Format(TaxaEntregaServiceRes.TaxaNaoLocalizadaParaEnderecoComMotivo, detalheTaxa);
                        resp = new SingleResponse<VerificacaoTaxaModel>(model);
                        return resp;
                    }
                }

                if (forcarAtualizacao)
                {
                    // A forced check prefers the looked-up fee and treats code 0 as absent,
                    // falling back to the address's code. A normal check prefers the address's
                    // code. Example: address code 3 and looked-up code 5 give 5 when forced and 3
                    // otherwise; looked-up code 0 and address code 3 give 3 when forced.
                    model.CodigoTaxaEntrega = (respTaxa.Model?.Codigo != 0 ? respTaxa.Model?.Codigo : null) ?? respEndereco.Model?.CodigoTaxaEntrega;
                }
                else
                {
                    model.CodigoTaxaEntrega = respEndereco.Model?.CodigoTaxaEntrega ?? respTaxa.Model?.Codigo;
                }

                var optionsPedido = new EFSelectOptions<PEDIDOS>(false);
                // The order and the delivery are both required. Either one missing ends the check
                // as a rule error.
                PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido, optionsPedido);
                if (pedido is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                var optionsDelivery = new EFSelectOptions<DELIVERY>(false);
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido, optionsDelivery);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                // Checks run in this order: no fee stored on the delivery gives MapeamentoLimpou,
                // a stored code different from the chosen one gives MapeamentoAlterou, and a
                // matching code with a different value gives ValorTaxaAlterou. Anything else keeps
                // OK.
                if (delivery.CODIGOTAXAENTREGA is null)
                {
                    model.Resultado = ResultadosVerificacaoTaxaEntrega.MapeamentoLimpou;
                }
                else if (delivery.CODIGOTAXAENTREGA != model.CodigoTaxaEntrega)
                {
                    model.Resultado = ResultadosVerificacaoTaxaEntrega.MapeamentoAlterou;
                }
                else if 
                (
                    !pedido.IsOnline() && respTaxa.Model?.Valor != null && pedido.VALORENTREGA != respTaxa.Model.Valor
                ) 
                {
                    model.Resultado = ResultadosVerificacaoTaxaEntrega.ValorTaxaAlterou;
                }

                resp = new SingleResponse<VerificacaoTaxaModel>();
                resp.Model = model;
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                resp = e.Response.ToSingleResponse<VerificacaoTaxaModel>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new SingleResponse<VerificacaoTaxaModel>(e);
            }

            return resp;
        }

        /// <summary>
        /// Any type other than DELIVERY clears the address text and CODIGOENDERECO. Switching back
        /// to DELIVERY does not restore them, and the fee code is never touched here.
        /// </summary>
        public IExecutionResponse AtualizarTipoEntrega(int codPedido, EntregaTipos tipo)
        {
            IExecutionResponse resp;
            try
            {
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                delivery.CODIGOTIPOENTREGA = (int)tipo;

                if (tipo != EntregaTipos.DELIVERY)
                {
                    delivery.ENDERECO = "";
                    delivery.NUMERO = "";
                    delivery.COMPLEMENTO = "";
                    delivery.REFERENCIA = "";
                    delivery.BAIRRO = "";
                    delivery.CIDADE = "";
                    delivery.UF = "";
                    delivery.CEP = "";
                    delivery.CODIGOENDERECO = null;
                }

                Options.Unit.Delivery.Modify(delivery);

                resp = new ExecutionResponse();
                Logger?.WriteAlert($"Alteração do tipo de entrega do delivery {codPedido}");
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        public IExecutionResponse AtualizarObservacao(int codPedido, string obs)
        {
            IExecutionResponse resp;
            try
            {
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                // The note is stored exactly as given, so null or empty replaces any earlier note.
                delivery.OBSERVACAO = obs;

                Options.Unit.Delivery.Modify(delivery);

                resp = new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                // Only unexpected exceptions are also handed to HandleFbException, together with
                // the factory's OrigemOperacao, before the failed response is built.
                this.HandleFbException(this.SrvFactory.OrigemOperacao, e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        public IExecutionResponse AtualizarAgendamento(int codPedido, DateTime? datahora)
        {
            IExecutionResponse resp;
            try
            {
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                // A null value clears the schedule, setting AGENDADO to false and the expected
                // time to null. Any value marks the order as scheduled for that time.
                delivery.AGENDADO = datahora.HasValue;
                delivery.ENTREGAPREVISTAEM = datahora;

                Options.Unit.Delivery.Modify(delivery);

                resp = new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// Both checks always run, so every problem found is reported together. CriarResponse
        /// builds the final response from the collected messages.
        /// </summary>
        public IExecutionResponse ValidarEdicao(int codPedido)
        {
            IExecutionResponse resp;
            try
            {
                var mensagens = new List<string>();

                var delivery = Options.Unit.Delivery.Find(codPedido);

                // The record returned by Find goes to both checks as is. Both checks come from
                // Extensoes.DeliveryValidacao.
                IExecutionResponse respValidacao = Extensoes.DeliveryValidacao.VerificarSaiuParaEntrega(delivery);
                if (!respValidacao.Success)
                {
                    mensagens.Add(respValidacao.ErrorMessage);
                }

                respValidacao = Extensoes.DeliveryValidacao.VerificarFinalizadoEntregue(delivery);
                if (!respValidacao.Success)
                {
                    mensagens.Add(respValidacao.ErrorMessage);
                }

                resp = mensagens.CriarResponse();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        public IExecutionResponse ValidarFinalizacao(int codPedido)
        {
            IExecutionResponse resp;
            try
            {
                var mensagens = new List<string>();

                PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido);
                // A courier is demanded only when the order has no collaborator (null or 0) and
                // the delivery type is DELIVERY. Other delivery types pass without one.
                if (pedido.CODIGOCOLABORADOR == null || pedido.CODIGOCOLABORADOR == 0)
                {
                    DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                    if (delivery.RetornarTipoEntrega() == EntregaTipos.DELIVERY)
                    {
                        mensagens.Add("É necessário informar o entregador.");
                    }
                }

                // With no messages collected, the response is built from an empty list.
                resp = mensagens.CriarResponse();

            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// Copies the fee value onto the order's VALORENTREGA. With no fee code the value becomes
        /// 0. A fee code whose fee row is missing fails before the order is modified.
        /// </summary>
        public IExecutionResponse AtribuirValorTaxaEntrega(int codPedido)
        {
            IExecutionResponse resp;
            try
            {
                DELIVERY delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery is null)
                {
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                var codTaxaEntrega = delivery.CODIGOTAXAENTREGA;
                PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido);

                if(codTaxaEntrega != null)
                {
                    TAXAENTREGA taxaEntrega = Options.Unit.TaxaEntrega.Find((int)codTaxaEntrega);
                    if(taxaEntrega is null)
                    {
                        throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codTaxaEntrega));
                    }
                    pedido.VALORENTREGA = taxaEntrega.VALOR;
                }
                else
                {
                    pedido.VALORENTREGA = 0;
                }

                Options.Unit.Pedido.Modify(pedido);

                resp = new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response.ToSingleResponse<DeliveryDto>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new SingleResponse<DeliveryDto>(e);
            }

            return resp;
        }

        private bool VerificarPedidoOnline(int codigoPedidoOrigem)
        {
            // Origin codes 4, 6 and 7 are the only ones treated as online by the status update
            // path.
            return codigoPedidoOrigem.In(new int[] { 4, 6, 7 });
        }

        public ListResponse<AgendamentoDeliveryView> ListarAgendamentosPorData(DateTime data)
        {
            ListResponse<AgendamentoDeliveryView> respListarAgenda;
            try
            {
                // The day is the half-open range from data's midnight up to the next midnight. Any
                // time of day on data selects the same records, and an entry at exactly the next
                // midnight falls into the following day.
                DateTime dataInicio = data.Date;
                DateTime dataFim = dataInicio.AddDays(1);
                var options = new EFSelectParam<DELIVERY>
                {
                    Filter = r => r.AGENDADO && r.ENTREGAPREVISTAEM.HasValue && r.ENTREGAPREVISTAEM.Value >= dataInicio && r.ENTREGAPREVISTAEM.Value < dataFim
                };
                var registros = Options.Unit.Delivery.Select(options);

                var agendamentos = new List<AgendamentoDeliveryView>();

                foreach (DELIVERY registro in registros)
                {
                    // These conditions are checked in memory after the query. Rows without a
                    // loaded order, rows whose order has DATADELETE set, and rows whose order
                    // NUMERO is not 0 are dropped.
                    if (registro.PEDIDOS != null &&
                        !registro.PEDIDOS.DATADELETE.HasValue &&
                        registro.PEDIDOS.NUMERO == 0)
                    {
                        agendamentos.Add(new AgendamentoDeliveryView
                        {
                            CodigoPedido = registro.PEDIDOS.CODIGO,
                            NomeCliente = registro.CONTATOS?.NOME,
                            DataFechamento = registro.PEDIDOS.DATAFECHAMENTO,
                            DataAgendamento = registro.ENTREGAPREVISTAEM.Value
                        });
                    }
                }
                // The result is sorted ascending by scheduled time, independent of the order the
                // repository returned rows in.
                agendamentos = agendamentos.OrderBy(o => o.DataAgendamento).ToList();
                respListarAgenda = new ListResponse<AgendamentoDeliveryView>(agendamentos);
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                respListarAgenda = e.Response.ToListResponse<AgendamentoDeliveryView>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                respListarAgenda = new ListResponse<AgendamentoDeliveryView>(e);
            }

            return respListarAgenda;
        }
    }
}
