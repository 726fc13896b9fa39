/*
 * Serves the mobile order area's cash register: a partial view showing the signed-in user's open
 * register and its movements, and two JSON POST endpoints to open and close it. Each action builds
 * its services from AppFacade, resolves the current user from the login name, and checks register
 * permissions through the shared helpers before acting. Status and closing both compute the
 * balance as the opening balance plus SomarMovimentacoes over the register's movements, so the
 * figure shown matches the one checked at close. Failures are logged and become either a
 * closed-register view or a JSON reply with success false, an icon class and a resource message.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using CALVONO.Consumer.Data.Enumeradores;
using CALVONO.Consumer.Data.DbClient;
using Consumer.Services.Pedido;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using CALVONO.Consumer.Mobile.Controllers;
using Consumer.Resources.Mobile.Comanda.Controllers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Credenciais.AcessoModels;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Controllers
{
    /// <summary>
    /// No output caching, so every status request and POST reaches the action and reflects the
    /// register as it is now; only users in the ComandaMobile role get through.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    [Authorize(Roles = "ComandaMobile")]
    public class CaixaController : BaseController
    {
        /// <summary>
        /// Returns the _StatusCaixa partial. PodeVerHistorico needs Permissoes.Caixa alone, while
        /// PodeAbrirFechar also accepts MistoCaixa, so a user with only MistoCaixa can open and
        /// close but not see the history.
        /// </summary>
        public ActionResult Status()
        {
            try
            {
                IServiceFactory serviceFactory = AppFacade.CriarServiceFactory();
                IContatoService srvcontato = serviceFactory.CriarContatoService();
                IAcessoService srvacesso = serviceFactory.CriarAcessoService();
                ICaixaService srvcaixa = serviceFactory.CriarCaixaService();
                var fun = srvcontato.SelecionarUsuarioInfo(User.Identity.Name);
                fun.ThrowWhenFalse();

                var model = MontarStatus(srvcaixa, fun.Model.Codigo);
                model.NomeUsuario = fun.Model.Nome;
                model.PodeVerHistorico = TemPermissaoCompleta(srvacesso, fun.Model.Codigo);
                model.PodeAbrirFechar = TemPermissaoCaixa(srvacesso, fun.Model.Codigo);

                return PartialView("_StatusCaixa", model);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the user lookup, renders the register as
                // closed instead of an error page.
                AppFacade.Logger?.WriteException(ex);
                return PartialView("_StatusCaixa", new CaixaViewModel { IsOpen = false });
            }
        }

        [HttpPost]
        public JsonResult Abrir(decimal? saldoInicial, string observacao)
        {
            try
            {
                // A null here means either that no value was posted or that the posted text could
                // not be bound as a decimal; only the blank case falls back to zero.
                if (saldoInicial == null)
                {
                    // Example: text such as '12,5x' binds to null with raw text present and is
                    // rejected; an empty field becomes an opening balance of 0.
                    var raw = ValueProvider.GetValue("saldoInicial")?.AttemptedValue;
                    if (!string.IsNullOrWhiteSpace(raw))
                    {
                        AppFacade.Logger?.WriteAlert(
                            $"Saldo inicial não reconhecido na abertura do caixa: '{raw}'.");
                        return Json(new
                        {
                            success = false,
                            icon = "fa fa-times-circle",
                            msg = CaixaControllerRes.ErroAoAbrirCaixa
                        });
                    }
                    saldoInicial = 0m;
                }

                // Zero is allowed; only a negative opening balance is refused, and this happens
                // before any service is created.
                if (saldoInicial < 0m)
                    return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.SaldoInicialInvalido });

                IServiceFactory serviceFactory = AppFacade.CriarServiceFactory();
                IContatoService srvcontato = serviceFactory.CriarContatoService();
                IAcessoService srvacesso = serviceFactory.CriarAcessoService();
                ICaixaService srvcaixa = serviceFactory.CriarCaixaService();
                var fun = srvcontato.SelecionarUsuarioInfo(User.Identity.Name);
                fun.ThrowWhenFalse();

                if (!TemPermissaoCaixa(srvacesso, fun.Model.Codigo))
                    return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.SemPermissaoCaixa });

                // A blank observation is replaced by the resource template filled with the current
                // time as HH:mm and the user's name.
                if (string.IsNullOrWhiteSpace(observacao))
                    observacao = string.Format(
                        CaixaControllerRes.AberturaObservacaoPadrao,
                        DateTime.Now.ToString("HH:mm"),
                        fun.Model.Nome);

                var response = srvcaixa.Abrir(new AberturaCaixaParam
                {
                    CodigoUsuario = fun.Model.Codigo,
                    SaldoInicial = saldoInicial.Value,
                    Observacao = observacao
                });

                // The service response is logged, but the user only sees the generic opening
                // error.
                if (!response.Success)
                {
                    AppFacade.Logger?.WriteResponse(response);
                    return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.ErroAoAbrirCaixa });
                }

                return Json(new { success = true, icon = "fa fa-check-circle", msg = CaixaControllerRes.CaixaAbertoComSucesso });
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.ErroAoAbrirCaixa });
            }
        }

        /// <summary>
        /// Closes the user's open register. The expected balance is recomputed from the movements;
        /// if the counted amount differs, closing needs AdminCaixa permission or the credentials of
        /// an Administrador, and only then is the counted amount stored.
        /// </summary>
        [HttpPost]
        public JsonResult Fechar(decimal? saldoInformado, string adminLogin, string adminSenha)
        {
            try
            {
                IServiceFactory serviceFactory = AppFacade.CriarServiceFactory();
                IContatoService srvcontato = serviceFactory.CriarContatoService();
                IAcessoService srvacesso = serviceFactory.CriarAcessoService();
                ICaixaService srvcaixa = serviceFactory.CriarCaixaService();
                var fun = srvcontato.SelecionarUsuarioInfo(User.Identity.Name);
                fun.ThrowWhenFalse();

                if (!TemPermissaoCaixa(srvacesso, fun.Model.Codigo))
                    return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.SemPermissaoCaixa });

                // The open register is looked up before the counted amount is checked, so a user
                // without an open register gets CaixaNaoEncontrado even when no amount was sent.
                var aberto = srvcaixa.SelecionarAberto(fun.Model.Codigo);
                aberto.ThrowWhenFalse();
                if (aberto.Model == null)
                    return Json(new { success = false, icon = "fa fa-exclamation-triangle", msg = CaixaControllerRes.CaixaNaoEncontrado });

                if (saldoInformado == null)
                    return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.SaldoInformadoObrigatorio });

                var saldoCalculado = aberto.Model.SaldoInicial + CalcularSaldo(srvcaixa, aberto.Model.Codigo);
                // The tolerance is strict: computed 100.00 and counted 100.01 differ by exactly
                // 0.01 and pass, while 100.02 is divergent.
                var divergente = Math.Abs(saldoInformado.Value - saldoCalculado) > 0.01m;

                // Stays null when the count matches, so the service receives a counted amount only
                // for an authorised divergent close.
                decimal? saldoInformadoPersistir = null;

                if (divergente)
                {
                    var temPermissaoEspecial = srvacesso.VerificarPermissaoOuAdmin(fun.Model.Codigo, Permissoes.AdminCaixa);
                    temPermissaoEspecial.ThrowWhenFalse();
                    if (!temPermissaoEspecial.Model)
                    {
                        // adminAuth = true signals the client to ask for an administrator login
                        // and password and post again with them.
                        if (string.IsNullOrWhiteSpace(adminLogin) || string.IsNullOrWhiteSpace(adminSenha))
                        {
                            return Json(new
                            {
                                success = false,
                                adminAuth = true,
                                icon = "fa fa-exclamation-triangle",
                                msg = CaixaControllerRes.SaldoDivergenteRequerAutorizacao
                            });
                        }

                        // The password goes through SenhaUtils.Encriptar before Autenticar, so the
                        // service receives the encrypted form.
                        var adminAutenticado = srvacesso.Autenticar(adminLogin, SenhaUtils.Encriptar(adminSenha));
                        adminAutenticado.ThrowWhenFalse();
                        if (!adminAutenticado.Model.Autenticado)
                        {
                            return Json(new
                            {
                                success = false,
                                adminAuth = true,
                                icon = "fa fa-times-circle",
                                msg = CaixaControllerRes.CredenciaisAdminInvalidas
                            });
                        }

                        // Valid credentials alone are not enough; the authenticated access must
                        // have Tipo exactly equal to 'Administrador', compared case-sensitively.
                        if (adminAutenticado.Model.Acesso.Tipo != "Administrador")
                        {
                            return Json(new
                            {
                                success = false,
                                adminAuth = true,
                                icon = "fa fa-times-circle",
                                msg = CaixaControllerRes.UsuarioNaoEhAdministrador
                            });
                        }
                    }

                    saldoInformadoPersistir = saldoInformado;
                }

                var responseFechar = srvcaixa.Fechar(aberto.Model.Codigo, saldoCalculado, saldoInformadoPersistir);
                if (!responseFechar.Success)
                {
                    AppFacade.Logger?.WriteResponse(responseFechar);
                    return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.ErroAoFecharCaixa });
                }

                return Json(new { success = true, icon = "fa fa-check-circle", msg = CaixaControllerRes.CaixaFechadoComSucesso });
            }
            catch (Exception ex)
            {
                AppFacade.Logger?.WriteException(ex);
                return Json(new { success = false, icon = "fa fa-times-circle", msg = CaixaControllerRes.ErroAoFecharCaixa });
            }
        }

        /// <summary>
        /// True with Permissoes.Caixa or Permissoes.MistoCaixa; the second check runs only when the
        /// first is false.
        /// </summary>
        private static bool TemPermissaoCaixa(IAcessoService srvacesso, int codigoUsuario)
        {
            var possuiApenasCaixa = srvacesso.VerificarPermissaoOuAdmin(codigoUsuario, Permissoes.Caixa);
            possuiApenasCaixa.ThrowWhenFalse();
            if (possuiApenasCaixa.Model) return true;

            var possuiApenasMistoCaixa = srvacesso.VerificarPermissaoOuAdmin(codigoUsuario, Permissoes.MistoCaixa);
            possuiApenasMistoCaixa.ThrowWhenFalse();
            return possuiApenasMistoCaixa.Model;
        }

        /// <summary>
        /// Only Permissoes.Caixa counts here, unlike TemPermissaoCaixa, which also accepts
        /// MistoCaixa.
        /// </summary>
        private static bool TemPermissaoCompleta(IAcessoService srvacesso, int codigoUsuario)
        {
            var possuiApenasPermissaoCompleta = srvacesso.VerificarPermissaoOuAdmin(codigoUsuario, Permissoes.Caixa);
            possuiApenasPermissaoCompleta.ThrowWhenFalse();
            return possuiApenasPermissaoCompleta.Model;
        }

        /// <summary>
        /// Returns IsOpen false when the user has no open register; otherwise fills the model from
        /// the register, its listed movements newest first and the configuration.
        /// </summary>
        private CaixaViewModel MontarStatus(ICaixaService srvcaixa, int codigoUsuario)
        {
            var aberto = srvcaixa.SelecionarAberto(codigoUsuario);
            aberto.ThrowWhenFalse();
            if (aberto.Model == null)
                return new CaixaViewModel { IsOpen = false };

            var dto = aberto.Model;
            var movResponse = srvcaixa.ListarMovimentacao(dto.Codigo);
            movResponse.ThrowWhenFalse();
            // Soft-deleted payments and "E" rows are removed from the listed movements; SaldoAtual
            // is summed over the full list, the same way CalcularSaldo does when closing.
            var movimentacoes = (movResponse.Model ?? Enumerable.Empty<MovimentacaoCaixaItem>())
                .Where(m => m.DataDeletePagamento is null && m.Tipo != "E")
                .OrderByDescending(m => m.DataHora)
                .ToList();

            // Reads MESAOUCOMANDA from the first CONFIG row; with no rows, FirstOrDefault yields
            // the type's default value.
            var mesaoucomanda = db.CONFIG.Select(c => c.MESAOUCOMANDA).FirstOrDefault();

            // AbertoHaMaisDe24Horas example: for a register opened yesterday at 08:00 with the
            // time now 09:00 today, 08:00 plus 24 hours is earlier than now, so the flag is true.
            return new CaixaViewModel
            {
                IsOpen = true,
                AbertoHaMaisDe24Horas = dto.DataAbertura.AddHours(24) < DateTime.Now,
                Codigo = dto.Codigo,
                DataAbertura = dto.DataAbertura,
                SaldoInicial = dto.SaldoInicial,
                SaldoAtual = dto.SaldoInicial + SomarMovimentacoes(movResponse.Model),
                Observacao = dto.Observacao,
                Movimentacoes = movimentacoes,
                MesaOuComanda = mesaoucomanda
            };
        }

        /// <summary>
        /// Lists the movements again instead of reusing an earlier list, so the close uses the
        /// movements as they stand at the moment of closing.
        /// </summary>
        private decimal CalcularSaldo(ICaixaService srvcaixa, int codCaixa)
        {
            var mov = srvcaixa.ListarMovimentacao(codCaixa);
            mov.ThrowWhenFalse();
            return SomarMovimentacoes(mov.Model);
        }

        /// <summary>
        /// Entrada is added for every non-deleted row, but Saida is subtracted only for non-deleted
        /// rows whose Tipo is not 'E'. Example: rows (Entrada 50), (Saida 20, Tipo 'S') and
        /// (Entrada 10, Saida 10, Tipo 'E') give 60 - 20 = 40. Null amounts count as zero, and a
        /// null list sums to 0.
        /// </summary>
        private static decimal SomarMovimentacoes(System.Collections.Generic.IEnumerable<MovimentacaoCaixaItem> movimentacoes)
        {
            if (movimentacoes == null)
                return 0m;

            var lista = movimentacoes.Where(m => m.DataDeletePagamento is null).ToList();
            return lista.Sum(m => m.Entrada ?? 0m)
                 - lista.Where(m => m.Tipo != "E").Sum(m => m.Saida ?? 0m);
        }
    }
}
