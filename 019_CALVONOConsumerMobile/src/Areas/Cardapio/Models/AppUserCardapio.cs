using System.Security.Claims;

namespace CALVONO.Consumer.Mobile.Areas.Cardapio.Models
{
    /// <summary>
    /// Usuário do cardápio digital (BaseController.CurrentUserCardapio). No code reads a member of
    /// it, so it only keeps the principal.
    /// </summary>
    public class AppUserCardapio
    {
        private readonly ClaimsPrincipal _principal;

        public AppUserCardapio(ClaimsPrincipal principal)
        {
            _principal = principal;
        }
    }
}
