/*
 * Runs the mobile order-taking flow for a numbered table or tab, keeping the order being built in
 * session under "PedidoModel" and its pending items under "ListaItens". Create loads an open order
 * for the number, or opens one in memory, and stores both session entries. The item actions
 * (AddCombo, AddProdutoTamanho, ItemPedido, AddOrDel, DelAll) read and rewrite that session list,
 * so Create comes first in the flow. Review shows the pending items with a one-use token, and its
 * POST sends the order and then each item through PedidoBridge, leaving only failed items in
 * session. The client actions attach or create a contact and its address, and may start a
 * background coordinate lookup for that address.
 */
using Consumer.Common.Misc.Sequences;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Resources.Mobile.Comanda.Controllers;
using Consumer.ServiceAbstractions.Services;
using Consumer.Services.V20;
using Consumer.Services.V20.Pedidos;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.CepEndereco;
using CALVONO.Common.Mapas;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using CALVONO.Consumer.Mobile.Controllers;
using CALVONO.Consumer.Mobile.Helpers;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.Db.Firebird.EF;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Controllers
{
    /// <summary>
    /// Responses are not cached (NoStore, Duration 0), so each page reflects the current session
    /// state. Only users in the "ComandaMobile" role reach these actions.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    [Authorize(Roles = "ComandaMobile")]
    public class PedidoController : BaseController
    {
        /// <summary>
        /// Window in seconds passed to ExecutadoRecentemente in AddOneMore. A call that falls
        /// inside this window for the same session is logged and skipped instead of copying the
        /// item again.
        /// </summary>
        private const int ADDONEMORE_JANELA_REENTRADA_SEGUNDOS = 4;
        /// <summary>
        /// Serves both as the action name used in redirects and as the origin value compared with
        /// model.Origem or origem. That comparison decides whether item editing returns to Review
        /// or to Create.
        /// </summary>
        private const string OrigemRevisao = "Review";

        /// <summary>
        /// Builds the environment data that Review POST and AddOneMore pass to the bridge calls
        /// that write the order: the current user's contact code, the user code, and the client IP
        /// as MaquinaId.
        /// </summary>
        private InfoAmbienteParam CriarInfoAmbienteParam()
        {
            return new InfoAmbienteParam
            {
                CodigoColaborador = this.CurrentUserComanda.CodigoContato,
                CodigoUsuario = this.CurrentUserComanda.CodigoUsuario,
                MaquinaId = GetIPAddress()
            };
        }

        /// <summary>
        /// Chamado quando a mesa esta disponivel ou ocupada(abrir novo pedido)
        /// </summary>
        public ActionResult Create(int numero)
        {
            // Any failure while loading or opening the order ends in the catch below, which logs
            // it, shows a danger toast and redirects home.
            try
            {
                var serviceFactory = AppFacade.CriarServiceFactory();
                var vendaService = serviceFactory.CriarVendaHubService();
                var produtoService = serviceFactory.CriarProdutoInfoService();

                // These two session entries hold the order being assembled and its unsent items.
                // Cancel clears both, and so does a Review POST in which every item is sent.
                PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];
                ListaEstrutura lista = (ListaEstrutura)Session["ListaItens"];

                // An order that already has pending items in session is kept rather than reloaded.
                // For example, with session order 12 holding two items, numero 15 redirects to
                // Review, while numero 12 falls through to the category listing. An order with an
                // empty or missing list goes to the else branch and is reloaded.
                if (pedido != null && lista?.Count > 0)
                {
                    if (pedido.Numero != numero)
                    {
                        return this.RedirectToAction(OrigemRevisao);
                    }
                }
                else
                {
                    // Looks up an open order for this number. ThrowWhenFalse turns a failed
                    // response into an exception, which the catch below handles.
                    var resPedido = vendaService.SelecionarNumeroAberto(numero);
                    resPedido.ThrowWhenFalse();
                    pedido = resPedido.Model;
                    // No open order exists, so the number must be a registered, available table or
                    // tab. If it is not, the user goes back home and no order is created.
                    if (pedido == null)
                    {
                        var resExisteMesaComandaCadastrada = vendaService.VerificarMesaComandaDisponivel(numero);
                        resExisteMesaComandaCadastrada.ThrowWhenFalse();

                        if (!resExisteMesaComandaCadastrada.Model)
                        {
                            return this.RedirectToAction("Index", "Home");
                        }

                        // Parameters for a new order of type individual tab with mobile origin and
                        // one person. NumeroMesa is left null.
                        NovoPedidoParam novoPedidoParam = new NovoPedidoParam
                        {
                            NumeroMesaComanda = numero,
                            Tipo = PedidosTipo.ComandaIndividual,
                            Origem = PedidoOrigens.ComandaMobile,
                            CodigoColaborador = this.CurrentUserComanda.CodigoContato,
                            CodigoUsuario = this.CurrentUserComanda.CodigoUsuario,
                            QtdPessoas = 1,
                            Tag = "M-NV",
                            NumeroMesa = null,
                        };

                        // Configuração "AtribuiUsuarioNovoPedido" da Integrated.
                        if (!ConfiguracaoFlyweight.GetPedidoConfig().AtribuiUsuarioNovoPedido)
                        {
                            // When the setting is off, only the collaborator is cleared.
                            // CodigoUsuario stays set on the new order.
                            novoPedidoParam.CodigoColaborador = null;
                        }

                        // The returned model becomes the session order. Review POST later sets its
                        // Codigo from the result of AdicionarPedido.
                        var resPedidoNovo = vendaService.CriarMobileMemoria(novoPedidoParam);
                        resPedidoNovo.ThrowWhenFalse();
                        pedido = resPedidoNovo.Model;
                    }

                    // Whether the order was found or newly opened, a fresh empty list replaces any
                    // previous one in session.
                    Session["PedidoModel"] = pedido;
                    Session["ListaItens"] = new ListaEstrutura();
                }

                // Product categories for the mobile sales platform. They are fetched on every
                // call, including when the session order was kept.
                var resCategorias = produtoService.ListarCategoria(TiposCategoria.Produtos, PlataformaVendaProdutos.ComandaMobile);
                resCategorias.ThrowWhenFalse();
                var model = new PedidoCriacaoViewModel
                {
                    Pedido = pedido,
                    Categorias = resCategorias.Model
                };

                return this.View(model);
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                // overwriteCurrentToast replaces any pending toast. The message template receives
                // the exception text.
                this.Danger(string.Format(PedidoControllerRes.ErroEnviarPedido, ex.Message), overwriteCurrentToast: true);
                return this.RedirectToAction("Index", "Home");
            }
        }

        /// <summary>
        /// Shows the pending items for confirmation. It needs the session order, and the item list
        /// may be null, for example after AddOneMore clears it.
        /// </summary>
        public ActionResult Review()
        {
            PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];
            if (pedido == null)
            {
                return this.RedirectToAction("Index", "Home");
            }

            ListaEstrutura lista = (ListaEstrutura)Session["ListaItens"];

            // Each render issues a new token that is stored in session and sent in the model,
            // replacing any earlier token. Only the most recently rendered form can be submitted,
            // and only once. The IsCieloLio flag is true whenever a "PaymentMethodsLIO" cookie
            // with any value is present.
            var token = Guid.NewGuid().ToString();
            Session["ReviewToken"] = token;

            var model = new PedidoRevisaoViewModel
            {
                Pedido = pedido,
                Itens = lista,
                IsCieloLio = Request.Cookies.Get("PaymentMethodsLIO")?.Value != null,
                ReviewToken = token
            };

            //se ativo utiliza número da mesa
            if (ConfiguracaoFlyweight.GetPedidoConfig().OpcaoSenha == global::Consumer.ServiceAbstractions.Services.All.OpcoesSenha.NumeroMesa)
            {
                model.UtilizaNumeroMesa = true;
            }

            return View(model);
        }

        /// <summary>
        /// Sends the session order and its items. The posted token must match the session token;
        /// otherwise the call logs an alert, warns the user and goes home without sending anything.
        /// </summary>
        [HttpPost]
        public ActionResult Review(PedidoRevisaoViewModel model)
        {
            string sessaoReviewToken = Session["ReviewToken"] as string;
            if (string.IsNullOrEmpty(model.ReviewToken) || model.ReviewToken != sessaoReviewToken)
            {
                AppFacade.Logger?.WriteAlert($"Pedido {model.Pedido?.Codigo}: {PedidoControllerRes.ItensJaEnviados}");
                Warning(string.Format(PedidoControllerRes.ItensJaEnviados), overwriteCurrentToast: true);
                return this.RedirectToAction("Index", "Home");
            }
            // The token is used up before any sending starts, so it is consumed even if sending
            // fails. The catch redirects to Review GET, which issues a new token for a retry.
            Session["ReviewToken"] = null;

            //Instancia da ListaEstrutura para remover Itens com sucesso de envio
            ListaEstrutura listaEstrutura = null;
            try
            {
                string nomeMetodo = OrigemRevisao;
                // Paired with LogExecution further down, which is reached only when every item was
                // sent.
                this.LogLastExecution(nomeMetodo, this.CurrentUserComanda);

                InfoAmbienteParam param = this.CriarInfoAmbienteParam();

                // Declared outside the try and assigned here so the finally block can store
                // whatever items remain.
                listaEstrutura = (ListaEstrutura)Session["ListaItens"];

                // Reset so the concatenation below starts from null. null += "msg" yields just
                // "msg", so ErroEnvio becomes non-null only when an item fails.
                model.Pedido.ErroEnvio = null;
                PedidoBridge pedidoBridge = new PedidoBridge();
                // AdicionarPedido returns the order code, which every later tag and item call
                // uses.
                var res = pedidoBridge.AdicionarPedido(model, param);
                res.ThrowWhenFalse();
                model.Pedido.Codigo = res.Model;

                // The queue is a copy of the list, so removing sent items from listaEstrutura does
                // not disturb the loop. For example, with items A, B and C where B fails, all
                // three are tried and the list ends holding only B, with B's message in ErroEnvio.
                var treeForeCadastur = new Queue<Sequence32<ItemEstruturaModel>>(listaEstrutura);
                while (treeForeCadastur.Count > 0)
                {
                    var itemAtual = treeForeCadastur.Dequeue();
                    var estruturaModel = itemAtual.Content;

                    // A tag is assigned before each item and once more after the loop. A failed
                    // tag call throws and stops the remaining items, while a failed item only
                    // records its message and the loop continues.
                    var resTagPrincipal = pedidoBridge.AtribuirTag(res.Model);
                    resTagPrincipal.ThrowWhenFalse();
                    var resAdicionarItem = pedidoBridge.AdicionarItem(res.Model, estruturaModel, param);
                    if (!resAdicionarItem.Success)
                    {
                        estruturaModel.ErroEnvio = "Erro: " + resAdicionarItem.Message;
                        model.Pedido.ErroEnvio += string.Format(resAdicionarItem.Message);
                    }
                    else
                    {
                        listaEstrutura.Remove(itemAtual);
                    }
                    // The session is rewritten after each item so the progress survives a later
                    // exception.
                    Session["ListaItens"] = listaEstrutura;
                }
                var resTag = pedidoBridge.AtribuirTag(res.Model);
                resTag.ThrowWhenFalse();

                // When some item failed, the order and the remaining items stay in session and the
                // user returns to Review. The retry runs with a new token.
                if (model.Pedido.ErroEnvio != null)
                {
                    AppFacade.Logger?.WriteAlert(model.Pedido.ErroEnvio);
                    Session["PedidoModel"] = model.Pedido;
                    Session["ListaItens"] = listaEstrutura;

                    Warning(string.Format(PedidoControllerRes.ItensIndisp), overwriteCurrentToast: true);
                    return this.RedirectToAction(OrigemRevisao);
                }

                // Every item was sent, so the session order and its list are discarded.
                Session["PedidoModel"] = null;
                Session["ListaItens"] = null;

                this.LogExecution(nomeMetodo);

                Success(string.Format(PedidoControllerRes.PedidoEnviado), overwriteCurrentToast: true);
                return this.RedirectToAction("Index", "Home");
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                var errorMessage = string.Format(PedidoControllerRes.ErroEnviarPedido, ex.Message);
                // A ResponseException lets its response build the message for the view. Any other
                // exception keeps the formatted text. Either way the user returns to Review, not
                // home.
                if (ex is ResponseException responseEx)
                {
                    errorMessage = responseEx.Response.CreateMessageToView(errorMessage);
                }
                Danger(errorMessage);
                return this.RedirectToAction(OrigemRevisao);
            }
            finally
            {
                // Runs on every path after the token check. A list that still holds items is
                // stored, and an emptied list becomes null in session, which matches what the
                // success path already set.
                if (listaEstrutura != null)
                {
                    if (listaEstrutura.Any())
                    {
                        Session["ListaItens"] = listaEstrutura;
                    }
                    else
                    {
                        Session["ListaItens"] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Discards the session order and items without calling any service.
        /// </summary>
        public ActionResult Cancel()
        {
            Session["PedidoModel"] = null;
            Session["ListaItens"] = null;

            return this.RedirectToAction("Index", "Home");
        }

        /// <summary>
        /// Updates client, note and people count on the session order and answers JSON success. The
        /// client code and note are overwritten even when null, while a null people count keeps the
        /// current value.
        /// </summary>
        [HttpPost]
        public ActionResult AtualizarDadosPedido(int? codigoCliente, string observacao, int? qtdePessoas)
        {
            PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];

            if (pedido == null)
            {
                return this.RedirectToAction("Index", "Home");
            }

            pedido.CodigoContatoCliente = codigoCliente;
            pedido.Observacao = observacao;

            if (qtdePessoas != null)
                pedido.QuantidadePessoas = (int)qtdePessoas;

            // Necessário devido a ser regra a falta de Telefone
            if (pedido.NomeTelefoneCliente == null)
                pedido.ClienteIncluidoMobile = true;

            // Builds the display text as the name alone, or as "name - phone" when FONEPRINCIPAL
            // is not blank. If no contact has this code, NomeTelefoneCliente stays unchanged. A
            // null client code skips this block, so the previous display text is kept.
            if (pedido.CodigoContatoCliente != null)
            {
                CONTATOS cliente = this.db.CONTATOS.FirstOrDefault(c => c.CODIGO == pedido.CodigoContatoCliente);
                if (cliente != null)
                    pedido.NomeTelefoneCliente = $"{cliente.NOME}{(!String.IsNullOrWhiteSpace(cliente.FONEPRINCIPAL) ? $" - {cliente.FONEPRINCIPAL}" : "")}";
            }
            Session["PedidoModel"] = pedido;

            // Same JSON shape that LimparCliente returns.
            return Json(new { Icon = "fa fa-info-circle", Message = "", Success = true });
        }

        [HttpPost]
        public ActionResult LimparCliente()
        {
            // Removes the client link from the session order. Without a session order it answers
            // with a redirect instead of JSON.
            PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];

            if (pedido != null)
            {
                pedido.CodigoContatoCliente = null;
                pedido.ClienteIncluidoMobile = false;
                pedido.NomeTelefoneCliente = null;

                Session["PedidoModel"] = pedido;

                return Json(new { Icon = "fa fa-info-circle", Message = "", Success = true });
            }

            return RedirectToAction("Index", "Home");
        }

        /// <summary>
        /// Lists products for a category and search text. The result is materialized so
        /// ValorInclusoPerguntasFechadas.Aplicar and the partial view work on the same list.
        /// </summary>
        public ActionResult ObterProdutos(int codigoCategoria, string query)
        {
            PedidoBridge pedidoBridge = new PedidoBridge();
            var res = pedidoBridge.ListarProdutos(codigoCategoria, query);
            res.ThrowWhenFalse();

            var model = res.Model.ToList();
            ValorInclusoPerguntasFechadas.Aplicar(db, model);

            return PartialView("_ProdutoPartial", model);
        }

        /// <summary>
        /// codigo selects a top-level item in the session list, and codigofilho selects a child
        /// among its Filhos. For example, codigo 3 with codigofilho 7 builds the view for child 7
        /// with idPrincipal 7 and idPai 3. Without codigofilho the result is idPrincipal 3 and
        /// idPai null.
        /// </summary>
        public ActionResult ItemPedido(int codigo, int? codigofilho = null, string origem = null)
        {
            try
            {
                // A missing session list is handled the same way as a missing item.
                var item = ((ListaEstrutura)Session["ListaItens"])?.Find(codigo);

                if (item == null)
                {
                    throw new RuleValidationException(PedidoControllerRes.ItemNaoEncontrado);
                }

                var grupo = item.Content.Principal;
                var idPrincipal = codigo;
                int? idPai = null;

                if (codigofilho.HasValue)
                {
                    var filho = item.Content.Filhos.Find(codigofilho.Value);
                    if (filho == null)
                    {
                        throw new RuleValidationException(PedidoControllerRes.ItemNaoEncontrado);
                    }
                    grupo = filho.Content;
                    idPrincipal = codigofilho.Value;
                    idPai = codigo;
                }

                PedidoBridge pedidoBridge = new PedidoBridge();
                var res = pedidoBridge.CriarItemView(grupo, idPrincipal, idPai, origem);
                res.ThrowWhenFalse();
                var viewModel = res.Model;

                return View(viewModel);
            }
            catch (RuleValidationException ex)
            {
                // A missing item returns the user to the order screen with a warning. Other
                // exceptions are not caught here.
                return RetornarAoPedidoComAviso(ex.Message, codigo, origem);
            }
        }

        [HttpPost]
        public ActionResult ItemPedido(ItemPedidoViewModels model)
        {
            // Mirrors the GET codes: when CodigoItemPai is set, CodigoItem is the child. For
            // example, CodigoItem 7 with CodigoItemPai 3 gives codigo 3 and codigoFilho 7.
            const string logOrigin = nameof(ItemPedido);
            this.LogLastExecution(logOrigin, this.CurrentUserComanda);

            int codigo = model.CodigoItem;
            int? codigoFilho = null;
            if (model.CodigoItemPai != null)
            {
                codigo = model.CodigoItemPai.Value;
                codigoFilho = model.CodigoItem;
            }

            try
            {
                PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];
                ListaEstrutura listaEstrutura = (ListaEstrutura)Session["ListaItens"];
                var item = listaEstrutura?.Find(codigo);
                if (item == null)
                {
                    throw new RuleValidationException(PedidoControllerRes.ItemNaoEncontrado);
                }

                var grupo = item.Content.Principal;
                Sequence32<ItemGrupoModel> filho = null;
                if (codigoFilho.HasValue)
                {
                    filho = item.Content.Filhos.Find(codigoFilho.Value);
                    if (filho == null)
                    {
                        throw new RuleValidationException(PedidoControllerRes.ItemNaoEncontrado);
                    }
                    grupo = filho.Content;
                }

                PedidoBridge pedidoBridge = new PedidoBridge();
                // The adjusted group replaces either the principal or the child content, whichever
                // one was edited.
                var resAjustarComplementoGrupo = pedidoBridge.AjustarComplementoObsGrupo(model, grupo, CurrentUserComanda.CodigoContato);
                resAjustarComplementoGrupo.ThrowWhenFalse();
                if (filho == null)
                {
                    item.Content.Principal = resAjustarComplementoGrupo.Model;
                }
                else
                {
                    filho.Content = resAjustarComplementoGrupo.Model;
                }

                var servicoHub = AppFacade.CriarServiceFactory().CriarVendaHubService();

                // The value of the whole structure, principal plus children, is recalculated after
                // the edit. The result is written back with Replace before the list is stored in
                // session.
                var resCalcularValorEstrutura = servicoHub.CalcularValorEstrutura(item.Content);
                resCalcularValorEstrutura.ThrowWhenFalse();

                item.Content = resCalcularValorEstrutura.Model;

                listaEstrutura.Replace(item);

                Session["ListaItens"] = listaEstrutura;

                this.LogExecution(logOrigin);

                // Returns to the screen the edit came from: Review for the "Review" origin,
                // otherwise Create for the session order number.
                if (model.Origem == OrigemRevisao)
                {
                    return RedirectToAction(OrigemRevisao);
                }
                else
                {
                    return RedirectToAction("Create", new { numero = pedido.Numero });
                }
            }
            catch (RuleValidationException ex)
            {
                return this.RetornarAoPedidoComAviso(ex.Message, codigo, model.Origem);
            }
        }

        /// <summary>
        /// Logs an alert with the order code and item, shows a warning, and then goes home when no
        /// session order exists. Otherwise it returns to Review or Create according to origem.
        /// </summary>
        private ActionResult RetornarAoPedidoComAviso(string mensagem, int codigoItem, string origem)
        {
            var pedido = (PedidoMobileModel)Session["PedidoModel"];
            AppFacade.Logger?.WriteAlert($"Pedido {pedido?.Codigo}, item {codigoItem}: {mensagem}");
            Warning(mensagem, overwriteCurrentToast: true);
            if (pedido == null)
            {
                return RedirectToAction("Index", "Home");
            }
            if (origem == OrigemRevisao)
            {
                return RedirectToAction(OrigemRevisao);
            }
            else
            {
                return RedirectToAction("Create", new { numero = pedido.Numero });
            }
        }

        /// <summary>
        /// Builds the combo choices for product id. When every combo slot already has a selected
        /// option, the combo is added straight to the list without showing the form. All() is true
        /// for an empty ComboItens, so a combo with no slots is added at once.
        /// </summary>
        public ActionResult AddCombo(int id)
        {
            PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];

            PedidoBridge pedidoBridge = new PedidoBridge();
            var res = pedidoBridge.CriarComboViewModel(id);
            res.ThrowWhenFalse();
            AddComboViewModel model = res.Model;

            var todosItensEscolhidos = model.ComboItens.All(ci => ci.OpcaoSelecionada != null);
            if (todosItensEscolhidos)
            {
                try
                {
                    var res2 = pedidoBridge.CriarEstruturaCombo(model, this.CurrentUserComanda.CodigoContato);
                    res2.ThrowWhenFalse();

                    var listaEstrutura = (ListaEstrutura)Session["ListaItens"];
                    listaEstrutura.Add(res2.Model);

                    Session["ListaItens"] = listaEstrutura;

                    Success(PedidoControllerRes.ComboAdd);

                    return RedirectToAction("Create", new { numero = pedido.Numero });
                }
                catch (Exception ex)
                {
                    Danger(string.Format(PedidoControllerRes.ErroAddPedido, ex.Message));
                    if (pedido == null)
                    {
                        return RedirectToAction("Index", "Home");
                    }
                    return RedirectToAction("Create", new { numero = pedido.Numero });
                }
            }

            // Otherwise, null selections and products become empty objects so the view gets a
            // non-null object for every slot.
            foreach (var comboItem in model.ComboItens)
            {
                comboItem.OpcaoSelecionada = comboItem.OpcaoSelecionada ?? new ComboItemOpcaoSelecionada();
                comboItem.OpcaoSelecionada.Produto = comboItem.OpcaoSelecionada.Produto ?? new ProdutoViewModel();
            }

            return View(model);
        }

        /// <summary>
        /// Builds the combo from the submitted choices, appends it to the session list and returns
        /// to Create. On any error the user goes back to AddCombo GET, which rebuilds the choices
        /// from the product, so the submitted selections are not kept.
        /// </summary>
        [HttpPost]
        public ActionResult AddCombo(AddComboViewModel model)
        {
            try
            {
                string nomeMetodo = "AddCombo";
                this.LogLastExecution(nomeMetodo, this.CurrentUserComanda);

                PedidoBridge pedidoBridge = new PedidoBridge();

                var res = pedidoBridge.CriarEstruturaCombo(model, this.CurrentUserComanda.CodigoContato);
                res.ThrowWhenFalse();

                var listaEstrutura = (ListaEstrutura)Session["ListaItens"];
                listaEstrutura.Add(res.Model);

                Session["ListaItens"] = listaEstrutura;

                PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];

                this.LogExecution(nomeMetodo);

                return RedirectToAction("Create", new { numero = pedido.Numero });
            }
            catch (Exception ex)
            {
                Danger(string.Format(PedidoControllerRes.ErroAddPedido, ex.Message));
                return RedirectToAction("AddCombo", new { id = model.CodigoProduto });
            }
        }

        /// <summary>
        /// The POST stores its ModelState in TempData before redirecting, and merging it here keeps
        /// its validation errors on the re-rendered form.
        /// </summary>
        public ActionResult AddProdutoTamanho(int id)
        {
            if (TempData["ModelState"] is ModelStateDictionary modelState)
                ModelState.Merge(modelState);

            PedidoBridge pedidoBridge = new PedidoBridge();
            var res = pedidoBridge.CriarProdutoTamanhoViewModel(id);
            res.ThrowWhenFalse();
            ItemPedidoTamanhoViewModels model = res.Model;

            return View(model);
        }

        [HttpPost]
        public ActionResult AddProdutoTamanho(ItemPedidoTamanhoViewModels model)
        {
            try
            {
                string nomeMetodo = "AddProdutoTamanho";
                this.LogLastExecution(nomeMetodo, this.CurrentUserComanda);

                // A size below 1 means none was picked. The field error is recorded first, because
                // this RuleValidationException is caught silently and only ModelState carries the
                // message.
                if (model.Tamanho < 1)
                {
                    ModelState.AddModelError(nameof(model.Tamanho), PedidoControllerRes.SelecioneTamanho);
                    throw new RuleValidationException("Tamanho inválido!");
                }

                if (!ModelState.IsValid)
                {
                    throw new RuleValidationException("Modelo inválido!");
                }

                PedidoBridge pedidoBridge = new PedidoBridge();
                var res = pedidoBridge.CriarEstruturaTamanho(model, this.CurrentUserComanda.CodigoContato);
                res.ThrowWhenFalse();
                var itemEstrutura = res.Model;

                PedidoMobileModel pedido = (PedidoMobileModel)Session["PedidoModel"];
                var listaEstrutura = (ListaEstrutura)Session["ListaItens"];
                listaEstrutura.Add(itemEstrutura);

                Session["ListaItens"] = listaEstrutura;

                this.LogExecution(nomeMetodo);
                return RedirectToAction("Create", new { numero = pedido.Numero });
            }
            catch (RuleValidationException)
            { }
            catch (Exception ex)
            {
                Danger(string.Format(PedidoControllerRes.ErroAddPedido, ex.Message));
            }

            TempData["ModelState"] = ModelState;
            return RedirectToAction("AddProdutoTamanho", new { id = model.CodigoProduto });
        }

        /// <summary>
        /// Returns the complements partial for the selected detail codes. Exceptions are not caught
        /// here.
        /// </summary>
        [HttpPost]
        public PartialViewResult ComplementosProdutoTamanhoFracionadoPrincipal(int[] codigosProdutoDetalhe)
        {
            PedidoBridge pedidoBridge = new PedidoBridge();
            var res = pedidoBridge.SelecionarComplementosTamanhoFracionado(codigosProdutoDetalhe);
            res.ThrowWhenFalse();

            return PartialView("_ComplementosProdutoTamanhoPartial", res.Model);
        }

        /// <summary>
        /// Same pattern as the complements action, returning the observations partial instead.
        /// </summary>
        [HttpPost]
        public PartialViewResult ObservacoesProdutoTamanhoFracionadoPrincipal(int[] codigosProdutoDetalhe)
        {
            PedidoBridge pedidoBridge = new PedidoBridge();

            var res = pedidoBridge.SelecionarObservacoesTamanhoFracionado(codigosProdutoDetalhe);
            res.ThrowWhenFalse();

            return PartialView("_ObservacoesProdutoTamanhoPartial", res.Model);
        }

        /// <summary>
        /// Copies an existing item into the order given by CodigoPedido through CopiarItem, and
        /// answers JSON with a redirect to Home/Details for that order's number.
        /// </summary>
        [HttpPost]
        public ActionResult AddOneMore(AddOnMoreViewModel model)
        {
            var nomeMetodo = nameof(AddOneMore);
            try
            {
                this.LogLastExecution(nomeMetodo, this.CurrentUserComanda);

                var serviceCirurgico = AppFacade.CriarServiceFactory().CriarVendaHubService();

                // Evita novo item duplicado em caso de clique duplo na página
                bool duplicado = this.ExecutadoRecentemente(nomeMetodo, ADDONEMORE_JANELA_REENTRADA_SEGUNDOS);
                // When ExecutadoRecentemente reports a run inside the window, no copy is made. The
                // response is still success with the same redirect, so a double click looks the
                // same to the client.
                if (!duplicado)
                {
                    AppFacade.Logger?.WriteInfo($"Pedido: {model.CodigoPedido} - Item origem: {model.CodigoItem}");

                    PedidoBridge pedidoBridge = new PedidoBridge();
                    InfoAmbienteParam param = this.CriarInfoAmbienteParam();
                    pedidoBridge.CopiarItem(model.CodigoItem, model.CodigoPedido, param).ThrowWhenFalse();

                    // The pending session list is discarded after a copy.
                    Session["ListaItens"] = null;

                    this.LogExecution(nomeMetodo);
                }
                else
                {
                    AppFacade.Logger?.WriteAlert($"Pedido: {model.CodigoPedido} - Item: {model.CodigoItem} - Chamada duplicada de AddOneMore ignorada (executado há menos de {ADDONEMORE_JANELA_REENTRADA_SEGUNDOS}s nesta sessão).");
                }

                // The order number is looked up in both branches, because the redirect needs it.
                var resNumero = serviceCirurgico.SelecionarNumero(model.CodigoPedido);
                resNumero.ThrowWhenFalse();
                int numero = resNumero.Model.Numero.Value;

                return Json(new { success = true, redirectUrl = Url.Action("Details", "Home", new { numero }) });
            }
            catch (ResponseException ex)
            {
                AppFacade.Logger?.WriteResponse(ex.Response);
                return Json(new { success = false, message = "Ocorreu um erro ao tentar adicionar novo item. " + ex.Response.ErrorMessage });
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                return Json(new { success = false, message = "Ocorreu um erro ao tentar adicionar novo item. " + ex.Message });
            }
        }

        /// <summary>
        /// The session list is passed to AumentarOuDiminuir and the same instance is written back,
        /// so changes made to it persist. The returned items go to the JSON. On error, Itens is
        /// null and a danger toast is queued.
        /// </summary>
        [HttpPost]
        public ActionResult AddOrDel(decimal qtde, int? codigo = null, int? codigoProduto = null)
        {
            Sequence32<ItemEstruturaModel> itensCalculados = null;

            ListaEstrutura listaEstrutura = (ListaEstrutura)Session["ListaItens"];
            try
            {
                string nomeMetodo = "AddOrDel";
                this.LogLastExecution(nomeMetodo, this.CurrentUserComanda);

                PedidoBridge pedidoBridge = new PedidoBridge();
                var res = pedidoBridge.AumentarOuDiminuir(listaEstrutura, qtde, codigo, codigoProduto, PedidoOrigens.ComandaMobile);
                res.ThrowWhenFalse();
                itensCalculados = res.Model;

                Session["ListaItens"] = listaEstrutura;

                this.LogExecution(nomeMetodo);
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Danger("Ocorreu um erro ao adicionar o item");
            }

            return Json(new { Itens = itensCalculados });
        }

        /// <summary>
        /// Removes the item with this code from the session list. The response has no body, and
        /// errors are only logged and shown as a toast.
        /// </summary>
        [HttpPost]
        public void DelAll(int codigo)
        {
            ListaEstrutura listaEstrutura = (ListaEstrutura)Session["ListaItens"];
            try
            {
                string nomeMetodo = "DelAll";
                this.LogLastExecution(nomeMetodo, this.CurrentUserComanda);

                PedidoBridge pedidoBridge = new PedidoBridge();
                var res = pedidoBridge.Remover(listaEstrutura, codigo);
                res.ThrowWhenFalse();

                Session["ListaItens"] = listaEstrutura;

                this.LogExecution(nomeMetodo);
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                Danger("Ocorreu um erro ao remover o item");
            }
        }

        /// <summary>
        /// Renders the new-client form with the search text prefilled as the name.
        /// </summary>
        [ActionName("CreateCliente")]
        public PartialViewResult _CreateCliente(string search)
        {
            return PartialView("_CreateCliente", new ClienteViewModel
            {
                Nome = search
            });
        }

        /// <summary>
        /// Looks up the address when a CEP is given, and a failed lookup becomes a CEP field error.
        /// Invalid input returns the form. Otherwise an existing "CF" contact is reused, matched
        /// first by phone and then by e-mail; if none matches, a new contact is created. The JSON
        /// returns its code and display text.
        /// </summary>
        [ActionName("CreateCliente")]
        [HttpPost]
        public ActionResult _CreateCliente(ClienteViewModel model)
        {
            try
            {
                var cepEnderecoService = new CepEnderecoService();
                // A fresh response instance, so enderecoResult is never null below even when no
                // CEP was given.
                var enderecoResult = new SingleResponse<EnderecoWsModel>();

                bool alterarDadosContato = false;

                if (!string.IsNullOrWhiteSpace(model.Cep))
                {
                    enderecoResult = cepEnderecoService.RetornaEnderecoPorCep(model.Cep);
                    if (!enderecoResult.Success)
                    {
                        this.ModelState.AddModelError(nameof(model.Cep), enderecoResult.ErrorMessage);
                    }
                }

                if (!ModelState.IsValid)
                {
                    return PartialView("_CreateCliente", model);
                }

                // Verifica se já existe cliente com mesmo telefone, caso contrário cadastra o novo cliente
                var cliente = this.db.CONTATOS
                    .ListarPorTipoAndNome("CF")
                    .FirstOrDefault(c => c.FONEPRINCIPAL == model.Telefone);

                // E-mail is tried only when the phone found nothing and an e-mail was typed.
                if (cliente == null && !string.IsNullOrEmpty(model.Email))
                {
                    cliente = this.db.CONTATOS
                        .ListarPorTipoAndNome("CF")
                        .FirstOrDefault(c => c.EMAIL == model.Email);
                }

                if (cliente == null)
                {
                    // The new contact gets fixed defaults with ENDERECO null. It is saved here so
                    // it has its CODIGO before an address is linked.
                    cliente = this.db.CONTATOS.Create();
                    cliente.NOME = model.Nome;
                    cliente.EMAIL = model.Email;
                    cliente.FONEPRINCIPAL = model.Telefone;
                    cliente.CEP = model.Cep;
                    cliente.ENDERECO = null;
                    cliente.NUMERO = model.Numero;
                    cliente.BLOQUEARVENDAAPOSLIMITE = "S";
                    cliente.ARQUIVARFIADO = OpcoesSN.Nao;
                    cliente.REFERENCIA = "Comanda Mobile";
                    cliente.COMPLEMENTO = "Comanda Mobile";
                    cliente.TIPO = "CF";
                    cliente.DATAINSERT = DateTime.Now;

                    this.db.CONTATOS.Add(cliente);
                    this.db.SaveChanges();

                    alterarDadosContato = true;
                }

                // && binds tighter than ||, so this reads (lookup succeeded with a model) || new
                // contact. A new contact therefore always gets an address record, even with no
                // CEP, built from null fields and the number.
                if (enderecoResult.Success && enderecoResult.Model != null || alterarDadosContato)
                {
                    this.CadastrarOuAtualizarEndereco(cliente, enderecoResult.Model, model.Numero);
                }

                return Json(new
                {
                    success = true,
                    codigoColaborador = cliente.CODIGO,
                    nomeTelefone = cliente.NomeTelefone
                });
            }
            catch (Exception ex)
            {
                // Uses the inner exception's message when there is one, and shows the form again
                // with the error on the name field.
                this.ModelState.AddModelError(nameof(model.Nome), $"Não foi possível cadastrar o cliente. Erro: {(ex.InnerException ?? ex).Message}");
                return PartialView("_CreateCliente", model);
            }
        }

        /// <summary>
        /// Only addresses without DATADELETE are considered. A case-insensitive match on street,
        /// number, district, city, UF and CEP is refreshed and stamped with DATAUPDATE. Without
        /// address data nothing matches, so a new address is always added.
        /// </summary>
        private void CadastrarOuAtualizarEndereco(CONTATOS cliente, EnderecoWsModel infoEndereco, string numero)
        {
            var enderecos = cliente.ENDERECOS.Where(w => w.DATADELETE == null);

            ENDERECO enderecoSelecionado = null;
            if (infoEndereco != null)
            {
                enderecoSelecionado = enderecos.FirstOrDefault(item => item.LOGRADOURO?.ToLower() == infoEndereco.Logradouro?.ToLower()
                      && item.NUMERO?.ToLower() == numero?.ToLower()
                      && item.BAIRRO?.ToLower() == infoEndereco.Bairro?.ToLower()
                      && item.CIDADE?.ToLower() == infoEndereco.Cidade?.ToLower()
                      && item.UF?.ToLower() == infoEndereco.UF?.ToLower()
                      && item.CEP?.ToLower() == infoEndereco.Cep?.ToLower());
            }

            if (enderecoSelecionado != null)
            {
                enderecoSelecionado.LOGRADOURO = infoEndereco?.Logradouro;
                enderecoSelecionado.NUMERO = numero;
                enderecoSelecionado.BAIRRO = infoEndereco?.Bairro;
                enderecoSelecionado.CEP = infoEndereco?.Cep;
                enderecoSelecionado.CIDADE = infoEndereco?.Cidade;
                enderecoSelecionado.UF = infoEndereco?.UF;
                enderecoSelecionado.DATAUPDATE = DateTime.Now;
            }
            else
            {
                enderecoSelecionado = new ENDERECO
                {
                    CODIGOCONTATO = cliente.CODIGO,
                    LOGRADOURO = infoEndereco?.Logradouro,
                    NUMERO = numero,
                    BAIRRO = infoEndereco?.Bairro,
                    CEP = infoEndereco?.Cep,
                    CIDADE = infoEndereco?.Cidade,
                    UF = infoEndereco?.UF,
                    DATAINSERT = DateTime.Now,
                };

                // The new address becomes principal only when no active principal exists, and then
                // it also fills the contact's own address columns. For example, a contact that
                // already has one principal gets the new address with PRINCIPAL false and the
                // OutrosQr description.
                bool existemEnderecosAssociados = enderecos.Any(a => a.PRINCIPAL);
                if (existemEnderecosAssociados)
                {
                    enderecoSelecionado.PRINCIPAL = false;
                    enderecoSelecionado.DESCRICAO = PedidoControllerRes.OutrosQr;
                }
                else
                {
                    enderecoSelecionado.PRINCIPAL = true;
                    enderecoSelecionado.DESCRICAO = PedidoControllerRes.Principal;
                    cliente.ENDERECO = enderecoSelecionado.LOGRADOURO;
                    cliente.NUMERO = enderecoSelecionado.NUMERO;
                    cliente.BAIRRO = enderecoSelecionado.BAIRRO;
                    cliente.CEP = enderecoSelecionado.CEP;
                    cliente.CIDADE = enderecoSelecionado.CIDADE;
                    cliente.UF = enderecoSelecionado.UF;
                }
                cliente.ENDERECOS.Add(enderecoSelecionado);
            }

            // Saved before the task starts so the address has its CODIGO, which the background
            // lookup reads.
            this.db.SaveChanges();

            var configuracaoService = new global::Consumer.Services.Config.ConfiguracaoService(null, this.db);
            var chaveApi = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.ChaveLocalGoogleMapsApi).Model;
            if (chaveApi != null)
            {
                // Not awaited, so the response returns without waiting for coordinates. The task
                // opens its own context instead of using this.db.
                Task.Run(() => this.obterGeolocalizacaoPorEndereco(enderecoSelecionado.CODIGO));
            }
        }

        /// <summary>
        /// Reloads the address by code, reads the maps key again and asks MapasApi for coordinates.
        /// LAT and LON are saved only when a location comes back, and are copied to the contact
        /// when the address is principal. Every exception is caught and ignored, so a failed lookup
        /// leaves the coordinates unchanged.
        /// </summary>
        private async Task obterGeolocalizacaoPorEndereco(int codigoEndereco)
        {
            try
            {
                using (ConsumerContext dbAsync = AppFacade.CriarContexto())
                {
                    var endereco = dbAsync.ENDERECO.Find(codigoEndereco);

                    // Obter a latitude e longitude a partir do endereço
                    var mapasService = new global::Consumer.Services.Config.ConfiguracaoService(null, dbAsync);
                    var chaveApi = mapasService.RetornarConfiguracao<string>(ParametrosEnum.ChaveLocalGoogleMapsApi).Model;
                    var mapasApi = new MapasApi(chaveApi);
                    var retornoMapa = await mapasApi.ObterLatitudeLongitudeAsync(endereco.LOGRADOURO, endereco.NUMERO, endereco.BAIRRO, endereco.CIDADE, endereco.UF, endereco.CEP);
                    var location = retornoMapa?.Model?.geometry?.location;

                    if (location != null)
                    {
                        endereco.LAT = location.lat;
                        endereco.LON = location.lng;
                        if (endereco.PRINCIPAL)
                        {
                            endereco.CONTATOS.LAT = endereco.LAT;
                            endereco.CONTATOS.LON = endereco.LON;
                        }
                        await dbAsync.SaveChangesAsync();
                    }
                }
            }
            catch { }
        }
    }
}
