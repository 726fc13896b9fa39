/*
 * Handles the pickup codes, customer documents and availability checks on orders in the order
 * service. PrepararCardapio finds orders with origin 3 that have no PEDIDOCARDAPIO record yet. It
 * adds one with a random four-digit code from GerarSenhaCardapio. The AtribuirDocumento overloads
 * copy a document onto an order, either from the linked client or from the caller. The Verificar
 * methods answer questions by counting rows in Options.Unit.Pedido or by reading settings from
 * ConfiguracaoFlyweight. Most public methods wrap a private helper and turn a ResponseException
 * into its carried response and any other exception into an error response, logging either one.
 */
using CALVONO.Common.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
namespace Consumer.Services.V20.Pedidos
{
    using Consumer.Abstractions.Data.V2.Repositories;
    using Consumer.Common.Db;
    using Consumer.CommonObjects;
    using Consumer.CommonObjects.Responses;
    using Consumer.Db.Firebird;
    using Consumer.Services.Extensoes;
    using Consumer.ServiceAbstractions.Services.All;
    using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
    using Consumer.ServiceAbstractions.Services.Pedidos;
    using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
    using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
    using Consumer.Utils.Extensions;
    using Logs.Observability;
    using CALVONO.Common;
    using CALVONO.Common.Fiscal;
    using CALVONO.Consumer.Data.Entities;
    using CALVONO.Consumer.Data.Utils;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading.Tasks;

    public partial class PedidoService : ServiceUnit, IPedidoService
    {
        public ListResponse<CardapioPedidoModel> PrepararCardapio()
        {
            // Starts as an empty response so the method returns something on every path; each
            // catch below replaces it.
            var resposta = new ListResponse<CardapioPedidoModel>();

            try
            {
                var lista = new List<CardapioPedidoModel>();
                PEDIDOCARDAPIO pedidoCardapio;
                // The order settings decide two things: the label put before the number and
                // whether the new codes are returned to the caller at all.
                var config = ConfiguracaoFlyweight.GetPedidoConfig(false);
                string senha, desc = "";

                // The label is "Mesa" only for the NumeroMesaComanda option; every other option
                // gives "Comanda".
                if (config.OpcaoSenha == OpcoesSenha.NumeroMesaComanda)
                {
                    desc = "Mesa";
                }
                else
                {
                    desc = "Comanda";
                }

                // Picks orders with origin 3 that are not soft-deleted and have no linked
                // PEDIDOCARDAPIO, in CODIGO order, so each one gets a code only once.
                var param = new EFSelectParam<PEDIDOS>
                {
                    Filter = r => r.CODIGOPEDIDOORIGEM == 3 && r.PEDIDOCARDAPIO == null && r.DATADELETE == null,
                    Order = r => r.OrderBy(s => s.CODIGO)
                };

                var pedidos = Options.Unit.Pedido.Select(param);
                foreach (var pedido in pedidos)
                {
                    // Each code is drawn on its own from GerarSenhaCardapio, and nothing here
                    // compares it with codes already given to other orders.
                    senha = GerarSenhaCardapio();
                    pedidoCardapio = new PEDIDOCARDAPIO
                    {
                        CODIGOPEDIDO = pedido.CODIGO,
                        SENHA = senha,
                        DATAINSERT = DateTime.Now
                    };
                    // The record is added whether or not SolicitarSenhaCardapioDigital is set.
                    // With that flag off, orders still get codes, but the list returned stays
                    // empty.
                    Options.Unit.PedidoCardapio.Add(pedidoCardapio);

                    if (config.SolicitarSenhaCardapioDigital)
                    {
                        lista.Add(new CardapioPedidoModel
                        {
                            CodigoPedido = pedido.CODIGO,
                            MesaComanda = $"{desc} {pedido.NUMERO}",
                            NomeCliente = pedido.CONTATOS?.PrimeiroNome ?? Resources.App.Forms.AtenderPedidoRes.NaoInformado,
                            Senha = senha
                        });
                    }
                }

                resposta = new ListResponse<CardapioPedidoModel>(lista);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);
                resposta = DbErrorHandler.HandleException(ex).ToListResponse<CardapioPedidoModel>();
            }
            catch (Exception ex)
            {

                Logger?.WriteException(ex);
                resposta = new ListResponse<CardapioPedidoModel>(ex);
            }

            return resposta;
        }

        /// <summary>
        /// Builds a four-digit code from four cryptographically random bytes read as an unsigned
        /// 32-bit number. The remainder by 8999 is 0 to 8998, so the result is 1000 to 9998. For
        /// example, a value of 9000 gives remainder 1 and code "1001".
        /// </summary>
        private static string GerarSenhaCardapio()
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return (1000 + BitConverter.ToUInt32(bytes, 0) % 8999).ToString();
        }

        /// <summary>
        /// Fills the recipient document from the order's client, but only when the order has no
        /// document yet and has a client.
        /// </summary>
        public IExecutionResponse AtribuirDocumento(int codPedido)
        {
            IExecutionResponse resposta;

            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                // This returns success without changes when a document is already set or there is
                // no client to copy from.
                if (pedido.NUMERODOCUMENTODESTINATARIO != null || pedido.CODIGOCONTATOCLIENTE == null)
                    return new ExecutionResponse();

                var codCliente = pedido.CODIGOCONTATOCLIENTE.ToInt32();

                var respClienteDados = srvCliente.Selecionar(codCliente);
                // Stops here if the client lookup response reports failure, so a failed lookup
                // never writes a partial document.
                respClienteDados.ThrowWhenFalse();

                var clienteDados = respClienteDados.Model;

                pedido.NUMERODOCUMENTODESTINATARIO = clienteDados.Documento;
                // CPF is the default type. It is kept when the client's type is Nenhum and
                // replaced by the client's own type otherwise.
                pedido.TIPODOCUMENTODESTINATARIO = (short)TiposDocumentoDestinatario.CPF;

                if (clienteDados.TipoDocumento != TiposDocumentoDestinatario.Nenhum)
                    pedido.TIPODOCUMENTODESTINATARIO = (short)clienteDados.TipoDocumento;

                Options.Unit.Pedido.Modify(pedido);

                resposta = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(AtribuirDocumento));
                resposta = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new ExecutionResponse(ex);
            }

            return resposta;
        }

        /// <summary>
        /// Unlike the overload above, this one always overwrites the document number and type with
        /// the caller's values, even if the order already has some.
        /// </summary>
        public IExecutionResponse AtribuirDocumento(int codPedido, DocumentoClienteParam param)
        {
            IExecutionResponse resposta;

            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                pedido.NUMERODOCUMENTODESTINATARIO = param.Numero;
                pedido.TIPODOCUMENTODESTINATARIO = (short)param.Tipo;

                Options.Unit.Pedido.Modify(pedido);

                resposta = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(AtribuirDocumento));
                resposta = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new ExecutionResponse(ex);
            }

            return resposta;
        }

        /// <summary>
        /// Returns true when no open order uses the number. An order counts as open when it is
        /// neither closed nor soft-deleted. Closed or deleted orders with the same number do not
        /// block it.
        /// </summary>
        private bool VerificarNumeroDisponivelInternal(int numero)
        {
            var realizarValidacao = false;
            var parametros = new EFFilterParam<PEDIDOS>
            {
                Filter = r => r.DATAFECHAMENTO == null && r.DATADELETE == null && r.NUMERO == numero,
            };

            if (Options.Unit.Pedido.Count(parametros) == 0)
                realizarValidacao = true;

            return realizarValidacao;
        }

        /// <summary>
        /// Uses the same open-order rule as the number check above, but compares the order's SENHA
        /// code instead.
        /// </summary>
        private bool VerificarSenhaDisponivelInternal(int senha)
        {
            var realizarValidacao = false;
            var parametros = new EFFilterParam<PEDIDOS>
            {
                Filter = r => r.DATAFECHAMENTO == null && r.DATADELETE == null && r.SENHA == senha,
            };

            if (Options.Unit.Pedido.Count(parametros) == 0)
                realizarValidacao = true;

            return realizarValidacao;
        }

        /// <summary>
        /// Returns false whenever codes are turned off. Otherwise the order type must have its
        /// letter in ModulosSenha: C cash register, B counter, D delivery, M table. Any other type gives
        /// false.
        /// </summary>
        private bool VerificarModuloSenhaInternal(PedidosTipo tipo)
        {
            var resposta = false;
            var config = ConfiguracaoFlyweight.GetPedidoConfig(false);

            if (!config.UtilizaSenha)
                return resposta;

            switch (tipo)
            {
                case PedidosTipo.Caixa:
                    resposta = config.ModulosSenha.Contains("C");
                    break;
                case PedidosTipo.Balcao:
                    resposta = config.ModulosSenha.Contains("B");
                    break;
                case PedidosTipo.Delivery:
                    resposta = config.ModulosSenha.Contains("D");
                    break;
                case PedidosTipo.Mesa:
                    resposta = config.ModulosSenha.Contains("M");
                    break;
            }

            return resposta;
        }

        /// <summary>
        /// Public wrapper that reports the internal check as a response. Any exception becomes an
        /// error response instead of propagating.
        /// </summary>
        public SingleResponse<bool> VerificarModuloSenha(PedidosTipo tipo)
        {
            try
            {
                return new SingleResponse<bool>(VerificarModuloSenhaInternal(tipo));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }


        /// <summary>
        /// A result of true means the order still needs a code: it has none yet and its type's
        /// module has codes turned on.
        /// </summary>
        public SingleResponse<bool> VerificarSenha(int codPedido)
        {
            SingleResponse<bool> resposta;
            var realizarValidacao = false;

            try
            {
                var pedido = SelecionarValidacaoInternal(codPedido);

                // An order that already holds a code is answered false at once, and the settings
                // are never read.
                if (pedido.SENHA != null)
                {
                    resposta = new SingleResponse<bool>(realizarValidacao);
                    return resposta;
                }
                // The order type is derived from the stored order and then matched against the
                // enabled modules.
                var tipo = pedido.RetornarTipo();

                realizarValidacao = VerificarModuloSenhaInternal(tipo);

                resposta = new SingleResponse<bool>(realizarValidacao);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(VerificarSenha));
                resposta = ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool>(ex);
            }

            return resposta;
        }

        /// <summary>
        /// The code comes from the command unit's SelecionarSenhaUnica query, not from the random
        /// generator used for digital menu orders.
        /// </summary>
        private int GerarSenhaInternal()
        {
            return Options.CmdUnit.PedidoCmd.SelecionarSenhaUnica();
        }

        public SingleResponse<int> GerarSenha()
        {
            try
            {
                var resposta = GerarSenhaInternal();
                return new SingleResponse<int>(resposta);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(GerarSenha));
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        /// <summary>
        /// Generates a code and stores it on the order, replacing any code it already had.
        /// </summary>
        public IExecutionResponse AtribuirSenha(int codPedido)
        {
            IExecutionResponse resposta;

            try
            {
                // The code is generated before the order is loaded, so the generator runs even
                // when the order lookup then throws.
                var senha = GerarSenhaInternal();
                var pedido = SelecionarValidacaoInternal(codPedido);

                pedido.SENHA = senha;
                Options.Unit.Pedido.Modify(pedido);

                resposta = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(AtribuirSenha));
                resposta = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new ExecutionResponse(ex);
            }

            return resposta;
        }

        /// <summary>
        /// The answer is carried in realizarValidacao: true lets the order be closed from this
        /// origin. With fiscal emission off, every order passes.
        /// </summary>
        public SingleResponse<bool> VerificarOrigemFechamento(int codPedido, OrigemOperacao origem)
        {
            SingleResponse<bool> resposta;
            var realizarValidacao = true;
            string mensagem = null;

            try
            {
                var config = ConfiguracaoFlyweight.GetFiscalConfig(false);

                if (!config.Ativo)
                    return new SingleResponse<bool>(realizarValidacao);

                // The second argument is false here, unlike the other order lookups in this class.
                var codigoPedido = SelecionarValidacaoInternal(codPedido, false).CODIGOPEDIDOORIGEM;

                // Orders with origin 1 are refused and come with an explanatory message. Every
                // other origin passes when fiscal emission is on.
                if (codigoPedido == 1)
                {
                    realizarValidacao = false;
                    mensagem = "Não é possível finalizar este pedido na Comanda Mobile. " +
                               "Motivo: o pedido foi aberto no PDV e precisar ser finalizado no PDV " +
                               "devido as regras da emissão fiscal.";
                }

                resposta = new SingleResponse<bool>(true, mensagem, realizarValidacao);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool>(ex);
            }

            return resposta;
        }

        public SingleResponse<bool?> VerificarProcessamentoPendente(int codPedido)
        {
            SingleResponse<bool?> resposta;
            // Orders whose tag matches one of these two values are reported as still pending.
            string[] strCrendencialOfflineOnlineV2 = { "M-NV", "M-P2" };

            try
            {
                var tag = Options.CmdUnit.PedidoCmd.SelecionarTag(codPedido);
                // A null tag becomes an empty string, which matches neither value, so an untagged
                // order gives false.
                if (strCrendencialOfflineOnlineV2.Contains(tag ?? ""))
                {
                    // True comes with a message asking the user to wait. Any other tag gives false
                    // with no message.
                    resposta = new SingleResponse<bool?>(true, "Pedido não processado pelo Consumer. Por favor, aguarde o processamento Mobile no servidor (Consumer Agent).", true);
                }
                else
                {
                    resposta = new SingleResponse<bool?>(false);
                }
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(VerificarProcessamentoPendente));
                resposta = ex.Response.ToSingleResponse<bool?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool?>(ex);
            }

            return resposta;
        }

        public SingleResponse<bool> VerificarMesaComandaDisponivel(int mesaComanda)
        {
            SingleResponse<bool> resposta;
            // The start time is taken before the try so that the finally block can measure the
            // whole call, failures included.
            DateTime inicio = DateTime.Now;

            try
            {
                resposta = new SingleResponse<bool>(VerificarNumeroDisponivelInternal(mesaComanda));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(VerificarMesaComandaDisponivel));
                resposta = ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool>(ex);
            }
            finally
            {
                var total = DateTime.Now - inicio;
                // Only calls longer than two seconds are logged. For example, a 3.4-second check
                // writes an info line, while a 1.9-second one writes nothing.
                if (total.TotalSeconds > 2.0)
                {
                    var texto = $"Tempo para verificar mesa {mesaComanda} disponível: {Helper.ToInt32(total.TotalSeconds)} segundos";
                    Logger?.WriteInfo(texto);
                }
            }

            return resposta;
        }

        public IExecutionResponse RemoverImpressaoMobile(int codPedido)
        {
            ExecutionResponse resposta;

            try
            {
                // The plain Find is used here, so a missing order is handled below and not by
                // SelecionarValidacaoInternal.
                var pedido = Options.Unit.Pedido.Find(codPedido);

                if (pedido == null)
                    throw new DBKeyNotFoundException(codPedido.ToString());

                // The order is only modified when printing is currently requested, so calling this
                // again on a cleared order writes nothing.
                if (pedido.IMPRESSAOSOLICITADA == OpcoesSN.Sim)
                {
                    pedido.IMPRESSAOSOLICITADA = "N";
                    Options.Unit.Pedido.Modify(pedido);
                }

                resposta = new ExecutionResponse(true);
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                resposta = new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new ExecutionResponse(ex);
            }

            return resposta;
        }

        public async Task<SingleResponse<int?>> RetornaPedidoEmAberto(int mesaComanda)
        {
            DateTime inicio = DateTime.Now;
            try
            {
                // The helper is awaited inside the try, so its exceptions reach the handlers below
                // and the finally timing covers the whole wait.
                return new SingleResponse<int?>(await RetornaNumeroPedidoEmAbertolInternal(mesaComanda));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(RetornaPedidoEmAberto));
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
            finally
            {
                var total = DateTime.Now - inicio;
                if (total.TotalSeconds > 2.0)
                {
                    // The log text uses the same wording as the table availability check.
                    var texto = $"Tempo para verificar mesa {mesaComanda} disponível: {Helper.ToInt32(total.TotalSeconds)} segundos";
                    Logger?.WriteInfo(texto);
                }
            }
        }

        /// <summary>
        /// Counts every order linked to the client, with no filter on deletion or closing. True
        /// means exactly one exists. For example, zero orders or two orders both give false.
        /// </summary>
        public SingleResponse<bool> VerificarPrimeiroPedido(int codigoCliente)
        {
            SingleResponse<bool> resposta;

            try
            {
                var param = new EFSelectParam<PEDIDOS>
                {
                    Filter = p => p.CODIGOCONTATOCLIENTE == codigoCliente
                };

                var results = Options.Unit.Pedido.Count(param);
                resposta = new SingleResponse<bool>(results == 1);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response, eAction: nameof(VerificarPrimeiroPedido));
                resposta = ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool>(ex);
            }

            return resposta;
        }

    }
}
