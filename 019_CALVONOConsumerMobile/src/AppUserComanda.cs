using System;
using System.Security.Claims;

namespace CALVONO.Consumer.Mobile
{
    /// <summary>
    /// Usuário autenticado na Comanda e no Smart Delivery, lido das claims gravadas por
    /// Helpers.IdentityHelper.CriarIdentity. Sem usuário autenticado os códigos valem 0.
    /// </summary>
    public class AppUserComanda
    {
        private readonly ClaimsPrincipal _principal;

        public AppUserComanda(ClaimsPrincipal principal)
        {
            _principal = principal;
        }

        public int CodigoUsuario => LerInt32(ClaimTypes.NameIdentifier);

        public int CodigoContato => LerInt32(Helpers.IdentityHelper.ClaimCodigoContato);

        public string Login => _principal?.FindFirst(ClaimTypes.Name)?.Value;

        public string Nome => _principal?.FindFirst(ClaimTypes.GivenName)?.Value;

        /// <summary>Código e login juntos para os registros de log, por exemplo "15 - MARIA".</summary>
        public string CodigoUsuarioAndLogin => $"{CodigoUsuario} - {Login}";

        private int LerInt32(string tipo)
        {
            int.TryParse(_principal?.FindFirst(tipo)?.Value, out var valor);
            return valor;
        }
    }
}
