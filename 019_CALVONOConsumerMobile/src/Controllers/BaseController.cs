/*
 * Shared base for the app's MVC controllers. It creates one ConsumerContext lazily per controller
 * instance and disposes it with the controller. It exposes claims-based user wrappers and OWIN
 * authentication, and keeps an order and a number in session. The alert helpers queue Alert
 * objects in TempData under one key so they reach a later rendered request, and the sidebar and
 * action-bar child actions read the session order. Every request applies the application culture
 * before the action runs.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Mobile.Areas.Cardapio.Models;
using CALVONO.Consumer.Mobile.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;

namespace CALVONO.Consumer.Mobile.Controllers
{
    public class BaseController : Controller
    {
        /// <summary>
        /// Backing field for db; it stays null until first use, so requests that never touch the
        /// database create no context.
        /// </summary>
        private ConsumerContext _db;

        /// <summary>
        /// A new wrapper is built on each access; the cast yields null when User is not a
        /// ClaimsPrincipal.
        /// </summary>
        public AppUserComanda CurrentUserComanda => new AppUserComanda(User as System.Security.Claims.ClaimsPrincipal);

        public AppUserCardapio CurrentUserCardapio => new AppUserCardapio(User as System.Security.Claims.ClaimsPrincipal);

        protected Microsoft.Owin.Security.IAuthenticationManager Auth => System.Web.HttpContextBaseExtensions.GetOwinContext(HttpContext).Authentication;

        /// <summary>
        /// Built on first access from the configured connection string and reused for the rest of
        /// this controller's life; Dispose releases it.
        /// </summary>
        protected ConsumerContext db => _db ?? (_db = new ConsumerContext(ConfiguracaoConexao.ConnectionString));

        /// <summary>
        /// Stored in session under "PedidoCardapio"; null when nothing has been stored.
        /// </summary>
        protected PEDIDOS pedidoSession
        {
            get { return (PEDIDOS)Session["PedidoCardapio"]; }
            set { Session["PedidoCardapio"] = value; }
        }

        protected int? mesaSession
        {
            get { return (int?)Session["MesaCardapio"]; }
            set { Session["MesaCardapio"] = value; }
        }


        /// <summary>
        /// Prefers the first entry of the X-Forwarded-For header, so a header "a, b" yields "a";
        /// without the header it returns REMOTE_ADDR.
        /// </summary>
        protected string GetIPAddress()
        {
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            string ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (!string.IsNullOrEmpty(ipAddress))
            {
                string[] addresses = ipAddress.Split(',');
                if (addresses.Length != 0)
                {
                    return addresses[0];
                }
            }

            return context.Request.ServerVariables["REMOTE_ADDR"];
        }

        #region Métodos para Alertas

        /// <summary>
        /// Alerta na cor verde
        /// </summary>
        public void Success(string message, bool dismissable = false, int timeout = 5000, bool overwriteCurrentToast = false)
        {
            AddAlert(alertStyle: "success bg-success-light", alertIcon: "fa fa-check-circle", message, dismissable, timeout, overwriteCurrentToast);
        }

        /// <summary>
        /// Alerta na cor azul
        /// </summary>
        public void Information(string message, bool dismissable = false, int timeout = 5000)
        {
            AddAlert(alertStyle: "info bg-info-light", alertIcon: "fa fa-info-circle", message, dismissable, timeout);
        }


        /// <summary>
        /// Alerta na cor amarela
        /// </summary>
        public void Warning(string message, bool dismissable = false, int timeout = 5000, bool overwriteCurrentToast = false)
        {
            AddAlert(alertStyle: "warning bg-warning-light", alertIcon: "fa fa-exclamation-triangle", message, dismissable, timeout, overwriteCurrentToast);
        }

        /// <summary>
        /// Alerta na cor vermelha
        /// </summary>
        public void Danger(string message, bool dismissable = false, int timeout = 5000, bool overwriteCurrentToast = false)
        {
            AddAlert(alertStyle: "danger bg-danger-light", alertIcon: "fa fa-times-circle", message, dismissable, timeout, overwriteCurrentToast);
        }

        #endregion

        /// <summary>
        /// With overwriteCurrentToast the alerts still waiting to be shown are dropped, so only this
        /// one is shown.
        /// </summary>
        private void AddAlert(string alertStyle, string alertIcon, string message, bool dismissable, int timeout, bool overwriteCurrentToast = false)
        {
            // TempData keeps an entry until it is read on a later request, so alerts queued before
            // a redirect accumulate in one list instead of replacing each other.
            var alerts = TempData.ContainsKey("TempDataAlerts") && !overwriteCurrentToast
                ? (List<Alert>)TempData["TempDataAlerts"]
                : new List<Alert>();

            alerts.Add(new Alert
            {
                AlertStyle = alertStyle,
                AlertIcon = alertIcon,
                Message = message,
                Dismissable = dismissable,
                Timeout = timeout
            });

            // Writing the list back is what keeps it available to the next request.
            TempData["TempDataAlerts"] = alerts;
        }

        public JsonResult GetClientes(string q)
        {
            // ToList runs the query first, so the projection to id/text pairs happens in memory;
            // the search uses type "CF" and the text q.
            var data = db.CONTATOS.ListarPorTipoAndNome("CF", q).ToList().Select(c => new { id = c.CODIGO, text = c.NomeTelefone }).ToList();

            var results = new
            {
                results = data,
                total_count = data.Count
            };

            // AllowGet is needed because MVC refuses JSON responses to GET requests by default.
            return Json(results, JsonRequestBehavior.AllowGet);
        }

        [AllowAnonymous, ActionName("_Sidebar")]
        [ChildActionOnly]
        public ActionResult Sidebar()
        {
            // ItensParaRevisar stays null when no order is in session, because of the
            // null-conditional access.
            var sidebarModel = new SidebarViewModel
            {
                Categorias = db.ETIQUETAS.ListarCardapioComProdutos("P").ToList(),
                ItensParaRevisar = pedidoSession?.ITENSPEDIDO.Listar().Count()
            };

            return PartialView(sidebarModel);
        }

        [AllowAnonymous, ActionName("_ActionBar")]
        public ActionResult ActionBar()
        {
            return PartialView(pedidoSession);
        }

        protected override IAsyncResult BeginExecuteCore(AsyncCallback callback, object state)
        {
            // The culture is set before base execution, so model binding, the action and the view
            // all format with it.
            CulturaAplicacao.AplicarNaRequisicaoAtual();

            return base.BeginExecuteCore(callback, state);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes only a context that was actually created.
                _db?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
