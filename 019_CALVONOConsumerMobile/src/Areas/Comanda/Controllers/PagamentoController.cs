/*
 * Handles the payment screens of an order in the Comanda area: showing and posting a payment,
 * setting a discount or service fee, reversing a payment, and booking payments that come from the
 * smart POS flow or from online Pix charges. Each action builds its services from
 * AppFacade.CriarServiceFactory and checks the order through the venda hub service. It then
 * renders a view, returns JSON, or redirects to Home/Pagamento or Home/Index with a Warning,
 * Danger or Success message. Online Pix runs in steps: the posted payment form redirects to
 * AddPagamentoPix, which generates the charge, and VerificarPagamentoPix and CancelarPix book an
 * approved charge through AdicionarPagamentoPix. Posted, POS and Pix payments all need the user's
 * open caixa and are stored through the pagamento service.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using CALVONO.Consumer.Mobile.Controllers;
using CALVONO.Consumer.Mobile.Helpers;
using CALVONO.Gestor.Dto;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Mobile.Comanda.Controllers;
using Consumer.Resources.Mobile.Comanda.Views.Home;
using Consumer.Services.Pagamento;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels;
using Consumer.ServiceAbstractions.Services.Financas.SolicitacaoPagamentoModels;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Controllers
{
    /// <summary>
    /// Duration 0 with NoStore stops browsers and proxies from keeping any of these responses, so
    /// remaining amounts and payment lists are read again on every request. Only users in the
    /// ComandaMobile role reach these actions.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [Authorize(Roles = "ComandaMobile")]
    public class PagamentoController : BaseController
    {
        /// <summary>
        /// Renders the form for adding one payment of the given form to an order. It stops with a
        /// redirect when the order summary, the payment form, the card operator list or the POS
        /// list cannot be loaded.
        /// </summary>
        public ActionResult AddPagamento(short formaPagamento, int codigoPedido, bool forcarPixManual = false)
        {
            var factory = AppFacade.CriarServiceFactory();
            var vendaHubService = factory.CriarVendaHubService();
            var formaPagamentoService = factory.CriarFormaPagamentoService();
            var operadoraCartaoService = factory.CriarOperadoraCartaoService();
            var posService = factory.CriarPosService();
            var pixOnlineService = factory.CriarPixOnlineService();

            // If ResumirPagamento fails but still returns a summary with nothing left to pay, the
            // user goes back to the order's payment screen with the ValorRestante notice. Any
            // other failure sends the user to Home/Index with the service message.
            var resumirResponse = vendaHubService.ResumirPagamento(codigoPedido);
            var dados = resumirResponse.Model;
            if (!resumirResponse.Success)
            {
                if (dados != null && dados.ValorRestantePagar <= 0.0m)
                {
                    Warning(string.Format(HomeControllerRes.ValorRestante), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
                }

                Warning(resumirResponse.Message, false, 5000);
                return RedirectToAction(nameof(HomeController.Index), "Home");
            }

            // When forcarPixManual is false and the Pix service returns a non-blank hub token,
            // form 18 is swapped for 21. The POST AddPagamento sends code 21 on to AddPagamentoPix
            // instead of booking it directly. With a blank token, or with forcarPixManual set,
            // code 18 stays as requested.
            if (formaPagamento == 18 && !forcarPixManual && pixOnlineService.GetUserPaymentHubToken().Trim() != "")
            {
                formaPagamento = 21;
            }

            // ValorRestante and ValorTotal come from the summary and are shown in the form. A null
            // QuantidadePessoas is shown as 0.
            var viewModel = new AddPagamentoViewModel()
            {
                CodigoPedido = codigoPedido,
                CodigoFormaPagto = formaPagamento,
                ValorRestante = dados.ValorRestantePagar,
                ValorTotal = dados.ValorTotal,
                QtdPessoas = dados.QuantidadePessoas ?? 0
            };

            //Forma Pagamento
            var formaPagtoResponse = formaPagamentoService.Selecionar(formaPagamento);
            if (!formaPagtoResponse.Success)
            {
                Warning(string.Format("Ocorreu um erro ao seleciona a forma de pagamento"), true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }
            // Only the description of the selected form is kept, and it is used as the form's
            // label in the view.
            viewModel.DescricaoFormaPagto = formaPagtoResponse.Model.Descricao;

            //Operadora de Cartão de Crédio
            var opCartaoResponse = operadoraCartaoService.ListarSelecao(viewModel.CodigoFormaPagto);
            if (!opCartaoResponse.Success)
            {
                Warning(string.Format("Ocorreu um erro ao seleciona as operadoras"), true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }
            // The operator dropdown is built only when the service returns at least one option.
            // With an empty list, ListaOperadoraCartao stays unset and the view gets no SelectList
            // for it.
            if (opCartaoResponse.Model.Any())
            {
                viewModel.ListaOperadoraCartao = new SelectList(opCartaoResponse.Model, "Key", "Value");
            }

            //POS
            var posResponse = posService.ListarSelecao();
            if (!posResponse.Success)
            {
                Warning(string.Format("Ocorreu um erro ao seleciona os POS"), true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }
            if (opCartaoResponse.Model.Any())
            {
                viewModel.ListaPOS = new SelectList(posResponse.Model, "Key", "Value");
            }

            // The chained assignment copies the thread's CurrentCulture into CurrentUICulture and
            // also passes that same culture to the view through ViewBag.cultureContro.
            ViewBag.cultureContro = Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            //cielo
            viewModel.IsCieloLio = SmartPosHelper.CurrentPaymentMethodIsAvaiableOnLIO(formaPagamento,
                Request.Cookies.Get("PaymentMethodsLIO")?.Value);

            // IsCieloLio is worked out by SmartPosHelper from the form code and the
            // PaymentMethodsLIO cookie. The cookie value is null when the cookie is missing. Only
            // when the flag is true are the order code and total logged.
            if (viewModel.IsCieloLio)
            {
                AppFacade.Logger?.WriteInfo($"CodigoPedido:{viewModel.CodigoPedido} - ValorTotal:{viewModel.ValorTotal} - IsCieloLio:{viewModel.IsCieloLio}");
            }
            return View(viewModel);
        }

        /// <summary>
        /// Shows the discount editor for the order. The permission and order checks are in
        /// ExibirTaxaDesconto.
        /// </summary>
        public ActionResult Desconto(int codigoPedido)
        {
            return ExibirTaxaDesconto(codigoPedido, OpcaoTaxaDesconto.Desconto);
        }

        /// <summary>
        /// Shows the service fee editor for the order. It shares the same checks and view as
        /// Desconto.
        /// </summary>
        public ActionResult TaxaServico(int codigoPedido)
        {
            return ExibirTaxaDesconto(codigoPedido, OpcaoTaxaDesconto.TaxaServico);
        }

        /// <summary>
        /// Loads the TaxaDesconto view for either a discount or a service fee. The user must have
        /// permission, the order must be Aberto, and the loaded order must allow the chosen option.
        /// Any failed check redirects to the order's payment screen.
        /// </summary>
        private ActionResult ExibirTaxaDesconto(int codigoPedido, OpcaoTaxaDesconto opcao)
        {
            var factory = AppFacade.CriarServiceFactory();
            var vendaHubService = factory.CriarVendaHubService();

            if (!TaxaDescontoPedido.PossuiPermissao(factory.CriarAcessoService(), User.Identity.Name))
            {
                Warning(PagamentoRes.SemPermissaoTaxasDescontos, true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }

            var visaoResponse = vendaHubService.SelecionarVisao(codigoPedido);
            // A failed lookup, a missing order and an order in any state other than Aberto all
            // redirect quietly, with no message.
            if (!visaoResponse.Success || visaoResponse.Model == null ||
                visaoResponse.Model.SituacaoEnum != CALVONO.Common.PedidoSituacoes.Aberto)
            {
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }

            // Carregar returns the order's current fee and discount data together with the flags
            // and limits that Calcular and Validar use later.
            var carregar = TaxaDescontoPedido.Carregar(db, vendaHubService, codigoPedido);
            if (!carregar.Success)
            {
                Warning(carregar.Message, true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }

            var pedido = carregar.Model;
            var desconto = opcao == OpcaoTaxaDesconto.Desconto;
            // A blocked discount shows the reason given by the loaded order. A blocked service fee
            // in the next check redirects with no message.
            if (desconto && !pedido.PermiteDesconto)
            {
                Warning(pedido.MotivoBloqueioDesconto, true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }

            if (!desconto && !pedido.PermiteCobrarServico)
            {
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }

            // The current amount and percentage are read from the discount or the service fields,
            // depending on which option was asked for.
            var valorAtual = desconto ? pedido.ValorDesconto : pedido.ValorServico;
            var percentualAtual = desconto ? pedido.PercentualDesconto : pedido.PercentualServico;
            // Campo opens on Percentual only when the stored percentage is above zero. For
            // example, 10 gives Percentual, and null or 0 gives Valor. When no percentage is
            // stored, it is worked out from the current amount through Calcular, and it falls back
            // to 0 when that yields null.
            var model = new TaxaDescontoViewModel
            {
                CodigoPedido = codigoPedido,
                NumeroMesa = visaoResponse.Model.Numero ?? 0,
                Opcao = opcao,
                Campo = (percentualAtual ?? 0m) > 0m ? CampoTaxaDesconto.Percentual : CampoTaxaDesconto.Valor,
                Pedido = pedido,
                Valor = valorAtual,
                Percentual = percentualAtual ?? pedido.Calcular(opcao, CampoTaxaDesconto.Valor, valorAtual).Percentual ?? 0m
            };

            return View("TaxaDesconto", model);
        }

        /// <summary>
        /// Saves a discount or service fee. The same permission check runs here again, because the
        /// POST can be sent without opening the editor first. The anti-forgery token ties the post
        /// to a form served by the application.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SalvarTaxaDesconto([Bind(Exclude = "Pedido")] TaxaDescontoViewModel model)
        {
            var factory = AppFacade.CriarServiceFactory();
            var vendaHubService = factory.CriarVendaHubService();

            if (!TaxaDescontoPedido.PossuiPermissao(
                factory.CriarAcessoService(), User.Identity.Name))
            {
                Warning(PagamentoRes.SemPermissaoTaxasDescontos, true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
            }

            var carregar = TaxaDescontoPedido.Carregar(db, vendaHubService, model.CodigoPedido);
            if (!carregar.Success)
            {
                Warning(carregar.Message, true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
            }

            // The reloaded order is put back on the model so the view has it again if it must be
            // shown with errors.
            model.Pedido = carregar.Model;
            // Only the field the user edited counts. Percentual is used when Campo says
            // Percentual, and Valor otherwise. Calcular then works out the matching pair from that
            // single input.
            var valorInformado = model.Campo == CampoTaxaDesconto.Percentual
                ? model.Percentual
                : model.Valor;
            var percentualValor = model.Pedido.Calcular(model.Opcao, model.Campo, valorInformado);

            // Validar returns an error text or null. Any text is shown as a model-level error, and
            // nothing is saved.
            var erro = model.Pedido.Validar(model.Opcao, percentualValor);
            if (erro != null)
            {
                ModelState.AddModelError(string.Empty, erro);
                return View("TaxaDesconto", model);
            }

            // MontarAtualizacao builds the update from the calculated pair for the chosen option,
            // and the venda hub service applies it to the order.
            var resp = vendaHubService.AtualizarTaxaDesconto(
                model.CodigoPedido,
                model.Pedido.MontarAtualizacao(model.Opcao, percentualValor));

            if (!resp.Success)
            {
                if (!string.IsNullOrEmpty(resp.ErrorMessage))
                {
                    ModelState.AddModelError(string.Empty, resp.ErrorMessage);
                }

                // ErrorMessage is added first. Entries in ErrorMessages equal to it are skipped,
                // so the same text does not appear twice in the summary.
                foreach (var item in resp.ErrorMessages.Where(m => m != resp.ErrorMessage))
                {
                    ModelState.AddModelError(string.Empty, item);
                }

                return View("TaxaDesconto", model);
            }

            return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
        }

        /// <summary>
        /// Checks a posted payment and then either shows the form again with errors, redirects
        /// online Pix (code 21) to AddPagamentoPix, or books the payment against the user's open
        /// caixa. ResponseException and any other exception are logged and end at Home/Index.
        /// </summary>
        [HttpPost]
        public ActionResult AddPagamento(AddPagamentoViewModel model)
        {
            // valido tracks the rule checks below. It is combined with ModelState.IsValid later,
            // so binding errors also keep the form on screen.
            var valido = true;
            try
            {
                var factory = AppFacade.CriarServiceFactory();
                var vendaHubService = factory.CriarVendaHubService();
                var formaPagamentoService = factory.CriarFormaPagamentoService();
                var operadoraCartaoService = factory.CriarOperadoraCartaoService();
                var posService = factory.CriarPosService();

                #region validarValor
                // Zero or negative amounts fail at once, and PermitirPagamento is not called.
                if (model.ValorRecebido <= 0)
                {
                    valido = false;
                    ModelState.AddModelError("ValorRecebido", HomeControllerRes.ValorMaiorZero);
                }
                else
                {
                    // PermitirPagamento checks the amount against the order. On failure, a
                    // returned remaining value below the received amount means an overpayment. For
                    // example, with 30.00 left and 50.00 entered, the field gets ValorExcede and
                    // ValorRestante is set to 30.00 for the form. Any other failure leaves for
                    // Home/Index.
                    var valorRestanteResponse = vendaHubService.PermitirPagamento(model.CodigoPedido, model.ValorRecebido);
                    if (!valorRestanteResponse.Success)
                    {
                        if (valorRestanteResponse.Model != null && valorRestanteResponse.Model < model.ValorRecebido)
                        {
                            valido = false;
                            ModelState.AddModelError("ValorRecebido", HomeControllerRes.ValorExcede);
                            model.ValorRestante = valorRestanteResponse.Model.GetValueOrDefault();
                        }
                        else
                        {
                            Warning(valorRestanteResponse.Message, true, 5000);
                            return RedirectToAction(nameof(HomeController.Index), "Home");
                        }
                    }
                }
                #endregion

                #region validarFormaPagto
                // The operator requirement is asked only when no operator was chosen. The same
                // SelecioneOperadora error is added when the check fails and when it says an
                // operator is required.
                if (!model.CodigoOperadoraCartao.HasValue)
                {
                    var operadoraCartaoResponse = formaPagamentoService.RequerOperadoraCartao(model.CodigoFormaPagto);
                    if (!operadoraCartaoResponse.Success)
                    {
                        ModelState.AddModelError(nameof(model.CodigoOperadoraCartao), HomeControllerRes.SelecioneOperadora);
                        valido = false;
                    }
                    else if (operadoraCartaoResponse.Model)
                    {
                        ModelState.AddModelError(nameof(model.CodigoOperadoraCartao), HomeControllerRes.SelecioneOperadora);
                        valido = false;
                    }
                }

                // Code 21 skips the data checks here. Its authorization number comes from the
                // generated charge in AddPagamentoPix, and AdicionarPagamentoPix checks it there.
                if (model.CodigoFormaPagto != 21)
                {
                    var validacao = formaPagamentoService.RequerDadosPagamento(model.CodigoFormaPagto);
                    if (!validacao.Success)
                    {
                        ModelState.AddModelError(nameof(model.NumeroAutorizacaoCartao), validacao.Message);
                        valido = false;
                    }

                    var dados = validacao.Model;
                    // Each flag returned by RequerDadosPagamento adds its own field error. All
                    // flags are checked, so several errors can show at the same time.
                    if (dados.RequerPos)
                    {
                        if (!model.CodigoPos.HasValue)
                        {
                            valido = false;
                            ModelState.AddModelError("CodigoPOS", HomeControllerRes.SelecionePOS);
                        }
                    }

                    if (dados.RequerCodigoOperadoraCartao)
                    {
                        if (!model.CodigoOperadoraCartao.HasValue)
                        {
                            valido = false;
                            var msg = HomeControllerRes.InformeChavePIX;
                            ModelState.AddModelError("CodigoOperadoraCartao", msg);
                        }
                    }

                    // An authorization number made only of spaces counts as missing.
                    if (dados.RequerNumeroAutorizacao)
                    {
                        if (model.NumeroAutorizacaoCartao == null || model.NumeroAutorizacaoCartao.Trim().Length == 0)
                        {
                            valido = false;
                            // Form 18 gets the Pix identification text, and every other form gets
                            // the card authorization text.
                            var msg = (model.CodigoFormaPagto != 18
                                ? HomeControllerRes.InformeNumeroAutorizacaoCartao
                                : HomeControllerRes.InformeIdentificacaoPIX);
                            ModelState.AddModelError("NumeroAutorizacaoCartao", msg);
                        }
                    }
                }
                #endregion

                // On any error, the operator and POS lists are loaded again, because they are not
                // posted back with the form.
                var invalido = !ModelState.IsValid || !valido;
                if (invalido)
                {
                    //Operadora de Cartão de Crédio
                    var opCartaoResponse = operadoraCartaoService.ListarSelecao(model.CodigoFormaPagto);
                    if (!opCartaoResponse.Success)
                    {
                        Warning(string.Format("Ocorreu um erro ao seleciona as operadoras"), true, 5000);
                        return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                    }
                    if (opCartaoResponse.Model.Any())
                    {
                        model.ListaOperadoraCartao = new SelectList(opCartaoResponse.Model, "Key", "Value");
                    }

                    //POS
                    var posResponse = posService.ListarSelecao();
                    if (!posResponse.Success)
                    {
                        Warning(string.Format("Ocorreu um erro ao seleciona os POS"), true, 5000);
                        return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                    }
                    if (opCartaoResponse.Model.Any())
                    {
                        model.ListaPOS = new SelectList(posResponse.Model, "Key", "Value");
                    }

                    return View(model);
                }

                // Valid online Pix goes to a GET of AddPagamentoPix with gerarQRCodePix true, so a
                // charge is generated there. The amount is formatted with the invariant culture so
                // the query string carries a dot decimal, for example 12.5 rather than 12,5,
                // whatever the current culture is.
                if (model.CodigoFormaPagto == 21)
                {
                    return RedirectToAction("AddPagamentoPix", "Pagamento",
                        new
                        {
                            formaPagamento = model.CodigoFormaPagto,
                            codigoPedido = model.CodigoPedido,
                            valorRecebido = model.ValorRecebido.ToString(CultureInfo.InvariantCulture),
                            gerarQRCodePix = true
                        });
                }

                // VerificarCaixaAberto returns the code of the user's open caixa, or null when
                // none is open. A null stops the payment with the AbrirSeuCaixa message.
                var verificacaoCaixaResponse = vendaHubService.VerificarCaixaAberto(User.Identity.Name);
                if (!verificacaoCaixaResponse.Success)
                {
                    Warning(string.Format("Ocorreu um erro ao verificar o caixa"), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                }
                if (!verificacaoCaixaResponse.Model.HasValue)
                {
                    Danger(string.Format(HomeControllerRes.AbrirSeuCaixa), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                }

                var codigoCaixa = verificacaoCaixaResponse.Model.Value;
                // Payments from this form are always booked as a single instalment, with the note
                // "Mobile" and the chosen POS, operator and authorization data.
                var pagamento = new PagamentoInfoModel
                {
                    CodigoCaixa = codigoCaixa,
                    CodigoPedido = model.CodigoPedido,
                    CodigoFormaPagamento = model.CodigoFormaPagto,
                    Valor = model.ValorRecebido,
                    OperadoraCartao = model.CodigoOperadoraCartao,
                    NumeroAutorizacao = model.NumeroAutorizacaoCartao,
                    NsuTransacao = model.NsuTransacao,
                    NroParcelas = 1,
                    Observacao = "Mobile",
                    CodigoPos = model.CodigoPos
                };

                var responsePagamento = AppFacade.CriarServiceCreator()
                    .CriarPagamentoService()
                    .AdicionarPagamento(pagamento);
                // A rejected payment shows the form again with the posted model. A booked one goes
                // back to the order's payment screen.
                if (!responsePagamento.Success)
                {
                    return View(model);
                }
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
            }
            catch (ResponseException ex)
            {
                // ResponseException carries the service response, and that response is logged in
                // place of a stack trace.
                AppFacade.Logger?.WriteResponse(ex.Response);
                Warning(ex.Message, true, 5000);
                return RedirectToAction(nameof(HomeController.Index), "Home");
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Danger(ex.Message, true, 5000);
                return RedirectToAction(nameof(HomeController.Index), "Home");
            }
        }

        /// <summary>
        /// Books a payment reported by the smart POS flow. The data comes from the query string,
        /// and the amount arrives in cents. It checks for an open caixa, a positive amount, what
        /// the order accepts and duplicate transactions. Every path ends in a redirect.
        /// </summary>
        [HttpGet]
        public ActionResult AddPagamentoCielo(AddPagamentoCieloViewModel model)
        {
            try
            {
                var factory = AppFacade.CriarServiceFactory();
                var vendaHubService = factory.CriarVendaHubService();
                var logGeralService = factory.CriarLogGeralService();

                var verificacaoCaixaResponse = vendaHubService.VerificarCaixaAberto(User.Identity.Name);
                if (!verificacaoCaixaResponse.Success)
                {
                    Warning(string.Format("Ocorreu um erro ao verificar o caixa"), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                }

                if (!verificacaoCaixaResponse.Model.HasValue)
                {
                    Danger(string.Format(HomeControllerRes.AbrirSeuCaixa), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                }

                var codigoCaixa = verificacaoCaixaResponse.Model.Value;
                // The cents are cast to decimal before dividing, so no fraction is lost. For
                // example, 1250 becomes 12.50.
                var valorRecebido = (decimal)model.ValorEmCentavos / 100;

                if (valorRecebido <= 0)
                {
                    Warning(HomeControllerRes.ValorMaiorZero, false, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                }

                // When the order refuses the amount, the order, codes, amount, POS, service
                // response and raw terminal JSON are all logged first, so the transaction can be
                // traced after the user is redirected.
                var valorRestanteResponse = vendaHubService.PermitirPagamento(model.CodigoPedido, valorRecebido);
                if (!valorRestanteResponse.Success)
                {
                    AppFacade.Logger?.WriteAlert($"CodigoPedido:{model.CodigoPedido} - AuthCode:{model.AuthCode} - CieloCode:{model.CieloCode} - Valor:{valorRecebido} - CodigoPos:{model.CodigoPos}");
                    AppFacade.Logger?.WriteResponse(valorRestanteResponse);
                    AppFacade.Logger?.WriteInfo(model.CieloResponseJson);
                    // A remaining value below the amount is shown as an overpayment and returns to
                    // the order. Other refusals go to Home/Index with the service message.
                    if (valorRestanteResponse.Model != null && valorRestanteResponse.Model < valorRecebido)
                    {
                        Warning(HomeControllerRes.ValorExcede, false, 5000);
                        return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                    }

                    Danger(valorRestanteResponse.Message, false, 5000);
                    return RedirectToAction(nameof(HomeController.Index), "Home");
                }
                // The card brand is converted to an operator code by SmartPosHelper. The terminal
                // code is stored both as IdTransacao and, when it converts to a long, as
                // NsuTransacao. The origin is set to ConsumerAppLIO.
                var pagamento = new PagamentoInfoModel
                {
                    CodigoCaixa = codigoCaixa,
                    CodigoPedido = model.CodigoPedido,
                    CodigoFormaPagamento = model.CodigoFormaPagamento,
                    Valor = valorRecebido,
                    OperadoraCartao = SmartPosHelper.ConverterCartaoParaInt(model.Bandeira),
                    NumeroAutorizacao = model.AuthCode,
                    IdTransacao = model.CieloCode,
                    NsuTransacao = model.CieloCode.ToInt64OrNull(),
                    NroParcelas = 1,
                    Observacao = "Consumer App - LIO",
                    Origem = PedidoOrigens.ConsumerAppLIO,
                };

                // IntegradoAutomacao is set only when there is a transaction id and that id
                // converted to a number. For example, a code that does not convert leaves
                // NsuTransacao null and the flag false.
                if (!String.IsNullOrEmpty(pagamento.IdTransacao) && pagamento.NsuTransacao.HasValue)
                {
                    pagamento.IntegradoAutomacao = true;
                }

                // VerificarPagamentoIntegrado checks whether this transaction is already recorded
                // on the order, so a repeated request does not book the same payment twice.
                var verificacao = vendaHubService.VerificarPagamentoIntegrado(model.CodigoPedido, pagamento);
                if (!verificacao.Success)
                {
                    Danger(verificacao.Message, false, 5000);
                    return RedirectToAction(nameof(HomeController.Index), "Home");
                }

                // For a duplicate, the alert is written to the logger and also stored in the
                // general log under the current user and the order code. The user is then returned
                // to the order, and nothing is booked.
                if (verificacao.Model)
                {
                    var errorMessage = $"Autorização existente: CodigoPedido:{model.CodigoPedido} - AuthCode:{model.AuthCode} - CieloCode:{model.CieloCode} - Valor:{valorRecebido} - CodigoPos:{model.CodigoPos}";
                    AppFacade.Logger?.WriteAlert(errorMessage);
                    var novoLogModel = new NovoLogParam
                    {
                        Origem = "Consumer App - LIO",
                        CodigoOrigem = model.CodigoPedido,
                        Descricao = errorMessage,
                        CodigoUsuario = CurrentUserComanda.CodigoUsuario
                    };
                    logGeralService.Criar(novoLogModel);
                    Warning("Pagamento já integrado", true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
                }
                var responsePagamento = AppFacade.CriarServiceCreator()
                    .CriarPagamentoService()
                    .AdicionarPagamento(pagamento);
                // A failed booking only shows a Danger message. The redirect to the order's
                // payment screen is the same either way.
                if (!responsePagamento.Success)
                {
                    Danger("Não foi possível adicionar o pagamento.", false, 5000);
                }
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = model.CodigoPedido });
            }
            catch (ResponseException ex)
            {
                AppFacade.Logger?.WriteResponse(ex.Response);
                Warning(ex.Message, true, 5000);
                return RedirectToAction(nameof(HomeController.Index), "Home");
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Danger(ex.Message, true, 5000);
                return RedirectToAction(nameof(HomeController.Index), "Home");
            }
        }

        /// <summary>
        /// Reverses one payment of an order and answers with JSON for the caller. It also queues a
        /// Warning or Success message for the next page.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EstornarPagamento(int codigoPedido, int codigoPagamento)
        {
            var vendaHubService = AppFacade.CriarServiceFactory().CriarVendaHubService();

            var excluirParam = new ExclusaoPagamentoParam();
            excluirParam.CodigoUsuario = CurrentUserComanda.CodigoUsuario;
            var pagamentos = vendaHubService.ListarPagamentos(codigoPedido, true);
            // The payment is deleted only if it appears in the order's payment list. An id that
            // belongs to another order, or a failed listing, gives the "not found" response and
            // deletes nothing.
            var response = pagamentos.Success && pagamentos.Model.Any(p => p.Codigo == codigoPagamento)
                ? vendaHubService.ExcluirPagamento(codigoPagamento, excluirParam)
                : new ExecutionResponse(false, "Pagamento não encontrado no pedido.");
            if (!response.Success)
            {
                Warning(response.Message, false, 5000);
            }
            else
            {
                Success(string.Format(HomeControllerRes.PagamentoEstornado), true, 5000);
            }

            // The JSON carries an icon class chosen from the result, plus the response message and
            // success flag.
            return Json(new
            {
                icone = response.Success ? "fa fa-info-circle" : "fa fa-times-circle",
                response.Message,
                response.Success
            });
        }

        /// <summary>
        /// Shows the online Pix screen for an order. When gerarQRCodePix is true and the form is
        /// 21, it first generates the charge. Any exception, including a failed service call, is
        /// logged and sends the user back to the order's payment screen with the error text.
        /// </summary>
        public async Task<ActionResult> AddPagamentoPix(short formaPagamento, int codigoPedido, decimal valorRecebido,
            bool gerarQRCodePix = false)
        {
            try
            {
                var factory = AppFacade.CriarServiceFactory();
                var vendaHubService = factory.CriarVendaHubService();
                var formaPagamentoService = factory.CriarFormaPagamentoService();
                var operadoraCartaoService = factory.CriarOperadoraCartaoService();
                var posService = factory.CriarPosService();

                // The order must pass the edit check for the ConsumerApp origin, including the
                // delivery and closing checks, before any charge is made.
                var validacaoEdicaoResponse = vendaHubService.ValidarEdicao(codigoPedido, new ValidacaoEdicaoParam
                {
                    Origem = OrigemOperacao.ConsumerApp,
                    ValidarDelivery = true,
                    ValidarPedidoEmFechamento = true
                });
                if (!validacaoEdicaoResponse.Success)
                {
                    Warning(validacaoEdicaoResponse.Message, true, 5000);
                    return RedirectToAction(nameof(HomeController.Index), "Home");
                }

                var resumirResponse = vendaHubService.SelecionarResumoValores(codigoPedido);
                if (!resumirResponse.Success)
                {
                    Warning(string.Format(HomeControllerRes.ErroLocalizarOPedido), true, 5000);
                    return RedirectToAction(nameof(HomeController.Index), "Home");
                }

                var dados = resumirResponse.Model;
                // An order with nothing left to pay goes back to its payment screen, so no charge
                // is generated for it.
                if (dados.ValorRestantePagar <= 0.0m)
                {
                    Warning(string.Format(HomeControllerRes.ValorRestante), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
                }

                // The received amount comes from the redirect, and the totals come from
                // SelecionarResumoValores rather than from the form.
                var viewModel = new AddPagamentoPixViewModel()
                {
                    CodigoPedido = codigoPedido,
                    CodigoFormaPagto = formaPagamento,
                    ValorRecebido = valorRecebido,
                    ValorRestante = dados.ValorRestantePagar,
                    ValorTotal = resumirResponse.Model.Totais.ValorTotal,
                    QtdPessoas = resumirResponse.Model.Totais.QuantidadePessoas
                };

                //Forma Pagamento
                var formaPagtoResponse = formaPagamentoService.Selecionar(formaPagamento);
                if (!formaPagtoResponse.Success)
                {
                    Warning(string.Format("Ocorreu um erro ao seleciona a forma de pagamento"), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
                }
                viewModel.DescricaoFormaPagto = formaPagtoResponse.Model.Descricao;

                //Operadora de Cartão de Crédio
                var opCartaoResponse = operadoraCartaoService.ListarSelecao(viewModel.CodigoFormaPagto);
                if (!opCartaoResponse.Success)
                {
                    Warning(string.Format("Ocorreu um erro ao seleciona as operadoras"), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
                }
                if (opCartaoResponse.Model.Any())
                {
                    viewModel.ListaOperadoraCartao = new SelectList(opCartaoResponse.Model, "Key", "Value");
                }

                //POS
                var posResponse = posService.ListarSelecao();
                if (!posResponse.Success)
                {
                    Warning(string.Format("Ocorreu um erro ao seleciona os POS"), true, 5000);
                    return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
                }
                if (opCartaoResponse.Model.Any())
                {
                    viewModel.ListaPOS = new SelectList(posResponse.Model, "Key", "Value");
                }

                //pix
                if ((viewModel.CodigoFormaPagto == 21)
                    && gerarQRCodePix)
                {
                    // ThrowWhenFalse turns a failed client lookup into an exception, which the
                    // catch below handles. A null model is still allowed and handled by the
                    // fallbacks.
                    var clienteResponse = factory.CriarClienteService().SelecionarPorPedido(viewModel.CodigoPedido);
                    clienteResponse.ThrowWhenFalse();

                    var clienteModel = clienteResponse.Model;

                    var licenca = LocalFlyweigth.ObterAssinatura(false);

                    var serivce = factory.CriarPixOnlineService();
                    // Payer data prefers the order's client and falls back, field by field, to the
                    // data from LocalFlyweigth.ObterAssinatura. Nome falls back only when it is
                    // null, while Email and CnpjOuCpf also fall back when they are empty.
                    serivce.DefinicoesPagtoPix = new DefinicoesPagamentoPix
                    {
                        CodigoPedido = viewModel.CodigoPedido,
                        CodigoFormaPagamento = viewModel.CodigoFormaPagto,
                        CodigoOperadoraCartao = viewModel.CodigoOperadoraCartao,
                        ValorPix = viewModel.ValorRecebido,
                        Nome = clienteModel?.Nome ?? licenca.Cliente.Nome,
                        Email = !string.IsNullOrEmpty(clienteModel?.Email)
                            ? clienteModel.Email
                            : licenca.Cliente.Email,
                        CnpjOuCpf = !string.IsNullOrEmpty(clienteModel?.Documento)
                            ? clienteModel.Documento
                            : licenca.Cliente.DocumentoPrincipal
                    };
                    // A failed or empty generation becomes an exception, so the user is redirected
                    // with its ErrorMessage instead of seeing a screen with no charge.
                    var geracaoResponse = await serivce.GerarPagamento();
                    if (!geracaoResponse.Success || geracaoResponse.Model == null)
                        throw new Exception(geracaoResponse.ErrorMessage);
                    viewModel.TransacaoPagtoPix = geracaoResponse.Model;
                    // The charge's PagamentoId is used as the authorization number.
                    // AdicionarPagamentoPix later checks it and stores it with the payment.
                    viewModel.NumeroAutorizacaoCartao = viewModel.TransacaoPagtoPix.PagamentoId;

                    // ExpiresAt is set by this server's clock to ten minutes after generation. For
                    // example, a charge made at 14:00 shows an expiry of 14:10.
                    var minutosParaExpirar = 10;
                    viewModel.ExpiresAt = DateTime.Now.AddMinutes(minutosParaExpirar);
                }

                ViewBag.cultureContro = Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                return View(viewModel);
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Warning($"Ocorreu algum erro ao tentar adicionar um pagamento. Tente Novamente!. Erro: {ex.Message}",
                    true, 5000);
                return RedirectToAction("Pagamento", "Home", new { codigoPedido = codigoPedido });
            }
        }

        /// <summary>
        /// Asks the Pix service for the charge's status and books the payment when the status
        /// equals the description of StatusTransacaoPix.Aprovado. Any other status returns JSON
        /// with Success false, and the caller can ask again later.
        /// </summary>
        public async Task<ActionResult> VerificarPagamentoPix(int codigoPedido, string pagamentoIdPix, decimal valorRecebido)
        {
            try
            {
                var pixOnlineService = AppFacade.CriarServiceFactory().CriarPixOnlineService();
                pixOnlineService.DefinicoesPagtoPix = new DefinicoesPagamentoPix
                {
                    CodigoPedido = codigoPedido,
                    PagamentoId = pagamentoIdPix,
                };

                // The null-conditional chain makes a null response or a null model count as not
                // approved instead of throwing.
                var response = await pixOnlineService.VerificarStatus(pagamentoIdPix);
                if (response?.Model?.Status == EnumHelper.GetDescription(StatusTransacaoPix.Aprovado))
                {
                    // The amount, transaction and authorization number all come from the status
                    // response, not from the valorRecebido parameter. The form is 21, and the
                    // operator is set to 18 so that AdicionarPagamentoPix has an operator value.
                    var viewModel = new AddPagamentoPixViewModel()
                    {
                        CodigoPedido = codigoPedido,
                        CodigoFormaPagto = 21,
                        CodigoOperadoraCartao = 18,
                        ValorRecebido = response.Model.ValorPix,
                        TransacaoPagtoPix = response.Model,
                        NumeroAutorizacaoCartao = response.Model.PagamentoId
                    };
                    // AdicionarPagamentoPix never throws. Its success flag and message decide the
                    // reply.
                    var addPagamentoPixResponse = AdicionarPagamentoPix(viewModel);
                    if (addPagamentoPixResponse.Success)
                    {
                        Success(string.Format(addPagamentoPixResponse.Message), true, 5000);
                        // AllowGet is needed because this action can be reached by GET, and MVC
                        // refuses to return JSON to a GET request without it.
                        return Json(new
                        {
                            icone = response.Success ? "fa fa-info-circle" : "fa fa-times-circle",
                            addPagamentoPixResponse.Message,
                            response.Success
                        }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        Warning(string.Format(addPagamentoPixResponse.Message), true, 5000);
                        return Json(new
                        {
                            icone = "fa fa-times-circle",
                            addPagamentoPixResponse.Message,
                            addPagamentoPixResponse.Success
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Warning(string.Format("Ocorreu algum erro ao tentar verificar o status o Pix!"), true, 5000);
                return Json(new
                {
                    icone = "fa fa-times-circle",
                    Message = "Ocorreu algum erro ao tentar verificar o status o Pix!",
                    Success = false
                }, JsonRequestBehavior.AllowGet);
            }

            // This point is reached only when no exception occurred and the charge was not
            // approved.
            return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Asks the Pix service to cancel the charge. If the reply still reports the charge as
        /// approved, the payment is booked through AdicionarPagamentoPix. Otherwise the
        /// cancellation message is returned, with the icon and Success taken from the cancel
        /// response.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CancelarPix(int codigoPedido, string pagamentoIdPix, decimal valorRecebido)
        {
            try
            {
                var pixOnlineService = AppFacade.CriarServiceFactory().CriarPixOnlineService();
                pixOnlineService.DefinicoesPagtoPix = new DefinicoesPagamentoPix
                {
                    CodigoPedido = codigoPedido,
                    PagamentoId = pagamentoIdPix,
                };

                var cancelarResponse = await pixOnlineService.CancelarPagamento(pagamentoIdPix, false);

                // This uses the same null-safe approval test as VerificarPagamentoPix. The values
                // in the booked model are taken from the cancel response.
                if (cancelarResponse?.Model?.Status == EnumHelper.GetDescription(StatusTransacaoPix.Aprovado))
                {
                    var viewModel = new AddPagamentoPixViewModel()
                    {
                        CodigoPedido = codigoPedido,
                        CodigoFormaPagto = 21,
                        CodigoOperadoraCartao = 18,
                        ValorRecebido = cancelarResponse.Model.ValorPix,
                        TransacaoPagtoPix = cancelarResponse.Model,
                        NumeroAutorizacaoCartao = cancelarResponse.Model.PagamentoId
                    };
                    var addPagamentoPixResponse = AdicionarPagamentoPix(viewModel);
                    if (addPagamentoPixResponse.Success)
                    {
                        Success(string.Format(addPagamentoPixResponse.Message), true, 5000);
                        return Json(new
                        {
                            icone = cancelarResponse.Success ? "fa fa-info-circle" : "fa fa-times-circle",
                            addPagamentoPixResponse.Message,
                            cancelarResponse.Success
                        });
                    }
                    else
                    {
                        Warning(string.Format(addPagamentoPixResponse.Message), true, 5000);
                        return Json(new
                        {
                            icone = "fa fa-times-circle",
                            addPagamentoPixResponse.Message,
                            addPagamentoPixResponse.Success
                        });
                    }
                }
                else
                {
                    // The success text is returned for any non-approved status, while the Success
                    // field and the icon follow cancelarResponse.Success.
                    Success(string.Format("Cancelamento Pix efetuado com sucesso!"), true, 5000);
                    return Json(new
                    {
                        icone = cancelarResponse.Success ? "fa fa-info-circle" : "fa fa-times-circle",
                        Message = "Cancelamento Pix efetuado com sucesso!",
                        cancelarResponse.Success
                    });
                }
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Warning(string.Format("Ocorreu algum erro ao tentar cancelar o Pix!"), true, 5000);
                return Json(new
                {
                    icone = "fa fa-times-circle",
                    Message = "Ocorreu algum erro ao tentar cancelar o Pix!",
                    Success = false
                });
            }
        }

        /// <summary>
        /// Books an approved online Pix charge and reports the outcome as an IExecutionResponse
        /// instead of throwing. The order of steps is: edit check, amount, form requirements, open
        /// caixa, duplicate check, payment request record, then the payment itself. Any failure is
        /// logged, and the caller always gets the same generic message.
        /// </summary>
        private IExecutionResponse AdicionarPagamentoPix(AddPagamentoPixViewModel model)
        {
            IExecutionResponse executionResponse;

            try
            {
                var factory = AppFacade.CriarServiceFactory();
                var vendaHubService = factory.CriarVendaHubService();
                var formaPagamentoService = factory.CriarFormaPagamentoService();
                var operadoraCartaoService = factory.CriarOperadoraCartaoService();
                var posService = factory.CriarPosService();

                #region VerificarSituacaoPedido
                var validarEdicaoParam = new ValidacaoEdicaoParam
                {
                    Origem = OrigemOperacao.ConsumerApp,
                    ValidarDelivery = true,
                    ValidarPedidoEmFechamento = true
                };
                // The order is checked again here, because it may have changed since the charge
                // was generated.
                vendaHubService.ValidarEdicao(model.CodigoPedido, validarEdicaoParam)
                    .ThrowWhenFalse();
                #endregion

                #region validarValor

                // The remaining amount is read again at booking time. A charge larger than what is
                // still owed is refused.
                var valorRestanteResponse = vendaHubService.SelecionarResumoValores(model.CodigoPedido);
                valorRestanteResponse.ThrowWhenFalse();

                var valorAPagar = valorRestanteResponse.Model.ValorRestantePagar;

                if (model.ValorRecebido <= 0)
                {
                    throw new RuleValidationException(HomeControllerRes.ValorMaiorZero);
                }
                else
                {
                    // For example, with 40.00 left, a charge of 50.00 throws ValorExcede, while
                    // 40.00 is accepted.
                    if (model.ValorRecebido > valorRestanteResponse.Model.ValorRestantePagar)
                    {
                        throw new RuleValidationException(HomeControllerRes.ValorExcede);
                    }
                }
                #endregion

                #region validarFormaPagto
                // Callers in this file always set CodigoOperadoraCartao, so this lookup runs only
                // for a model without an operator.
                if (!model.CodigoOperadoraCartao.HasValue)
                {
                    var operadoraCartaoResponse = formaPagamentoService.RequerOperadoraCartao(model.CodigoFormaPagto);
                    operadoraCartaoResponse.ThrowWhenFalse();
                    if (operadoraCartaoResponse.Model)
                        throw new RuleValidationException(HomeControllerRes.SelecioneOperadora);
                }

                var validacao = formaPagamentoService.RequerDadosPagamento(model.CodigoFormaPagto);
                validacao.ThrowWhenFalse();
                var dados = validacao.Model;
                if (dados.RequerPos)
                {
                    if (!model.CodigoPos.HasValue)
                        throw new RuleValidationException(HomeControllerRes.SelecionePOS);
                }

                if (dados.RequerCodigoOperadoraCartao)
                {
                    if (!model.CodigoOperadoraCartao.HasValue)
                        throw new RuleValidationException(HomeControllerRes.InformeChavePIX);
                }

                if (dados.RequerNumeroAutorizacao)
                {
                    if (model.NumeroAutorizacaoCartao == null || model.NumeroAutorizacaoCartao.Trim().Length == 0)
                        throw new RuleValidationException(HomeControllerRes.InformeIdentificacaoPIX);
                }
                #endregion

                // As in the POST form, a missing open caixa stops the booking with AbrirSeuCaixa.
                var verificacaoCaixaResponse = vendaHubService.VerificarCaixaAberto(User.Identity.Name);
                verificacaoCaixaResponse.ThrowWhenFalse();
                if (!verificacaoCaixaResponse.Model.HasValue)
                    throw new RuleValidationException(HomeControllerRes.AbrirSeuCaixa);

                var codigoCaixa = verificacaoCaixaResponse.Model.Value;

                // A Pix charge confirmed again (the same id) is booked only once.
                var integrado = vendaHubService.VerificarPagamentoIntegrado(model.CodigoPedido, new PagamentoInfoModel
                    { Valor = model.ValorRecebido, Observacao = "Mobile", NumeroAutorizacao = model.NumeroAutorizacaoCartao, NsuTransacao = model.NsuTransacao });
                // ThrowWhenFalse returns the response when it succeeds, so its Model can be read
                // in the same expression. A true Model stops the booking.
                if (integrado.ThrowWhenFalse().Model)
                    throw new RuleValidationException("Pagamento já integrado");

                var solicitacaoPagamentoService = factory.CriarSolicitacaoPagamentoService();

                // The payment request record keeps the full charge data (ids, QR image, method,
                // provider, status and end-to-end id). Its code is linked to the payment below
                // through CodSolicPagto, so the request must be stored first.
                var solicitacaoPagamento = new SolicitacaoPagamentoDto
                {
                    DataHora = DateTime.Now,
                    CodPedido = model.CodigoPedido,
                    CodigoFormaPagamento = model.CodigoFormaPagto,
                    CodigoOperadoraCartao = model.CodigoOperadoraCartao.Value,
                    Valor = model.ValorRecebido,
                    IdPagamento = model.TransacaoPagtoPix.PagamentoId,
                    IdReferencia = model.TransacaoPagtoPix.ReferenceId,
                    IdTransacao = model.TransacaoPagtoPix.PixTransactionId,
                    QrTransacao = model.TransacaoPagtoPix.PixImageInBase64,
                    TipoTransacao = model.TransacaoPagtoPix.PaymentMethodName,
                    Provedor = model.TransacaoPagtoPix.Provedor,
                    Situacao = model.TransacaoPagtoPix.Status,
                    IdEndToEnd = model.TransacaoPagtoPix.EndToEndId,
                };
                var inserirSolicitacaoResponse = solicitacaoPagamentoService.Inserir(solicitacaoPagamento);
                if (!inserirSolicitacaoResponse.Success)
                    throw new RuleValidationException(
                        "Não foi possível completar o pagamento. Antes de tentar novamente, verifique a situação da transação Pix com seu parceiro.");
                // The key returned by Inserir becomes CodSolicPagto on the payment.
                var codSolicitacaoPagamento = inserirSolicitacaoResponse.Model;

                // This follows the same shape as a posted payment: one instalment, note "Mobile",
                // with the POS and the NSU carried from the model.
                var pagamento = new PagamentoInfoModel
                {
                    CodigoCaixa = codigoCaixa,
                    CodigoPedido = model.CodigoPedido,
                    CodigoFormaPagamento = model.CodigoFormaPagto,
                    Valor = model.ValorRecebido,
                    OperadoraCartao = model.CodigoOperadoraCartao,
                    NumeroAutorizacao = model.NumeroAutorizacaoCartao,
                    CodSolicPagto = codSolicitacaoPagamento,
                    NsuTransacao = model.NsuTransacao,
                    NroParcelas = 1,
                    Observacao = "Mobile",
                    CodigoPos = model.CodigoPos
                };
                var responsePagamento = AppFacade.CriarServiceCreator()
                    .CriarPagamentoService()
                    .AdicionarPagamento(pagamento);
                if (!responsePagamento.Success)
                    throw new RuleValidationException("Ocorreu um erro ao registrar o pagamento!");
                // The success message is what VerificarPagamentoPix and CancelarPix show to the
                // user.
                executionResponse = new ExecutionResponse(true, "Pagamento Pix confirmado com sucesso!");
            }
            catch (Exception e)
            {
                // Rule errors and service errors alike are logged here. The user sees only the
                // generic message asking them to check the Pix transaction with their partner.
                AppFacade.Logger?.WriteException(e);
                executionResponse = new ExecutionResponse(false,
                    "Não foi possível completar o pagamento. Antes de tentar novamente, verifique a situação da transação Pix com seu parceiro.");
            }

            return executionResponse;
        }
    }
}
