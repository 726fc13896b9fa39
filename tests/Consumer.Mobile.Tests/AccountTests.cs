/*
 * Signs in twice on the Comanda login page with one cookie-keeping client. A wrong password
 * returns the page again with validation errors, and the right password answers with a redirect to
 * /Comanda.
 */
using System.Net;
using Xunit;

namespace Consumer.Mobile.Tests
{
    /// <summary>Login of the Comanda / Smart Delivery: the anti-forgery token goes with the form.</summary>
    [Collection(MobileCollection.Name)]
    public class AccountTests
    {
        private readonly MobileHost _app;
        public AccountTests(MobileHost app) { _app = app; }

        [Fact]
        public void Garcom_entra_e_senha_errada_e_recusada()
        {
            using (var http = _app.Cliente())
            {
                var errada = _app.Entrar(http, MobileHost.Login, "errada");
                // The host's output is the failure message, so a server error shows its log.
                Assert.True(errada.StatusCode == HttpStatusCode.OK, _app.Saida);
                Assert.Contains("validation-summary-errors", errada.Content.ReadAsStringAsync().Result);

                var certa = _app.Entrar(http, MobileHost.Login, MobileHost.Senha);
                Assert.True(certa.StatusCode == HttpStatusCode.Redirect, _app.Saida);
                // Redirects are not followed, so the target is read from the Location header; a
                // trailing slash is trimmed.
                Assert.Equal("/Comanda", certa.Headers.Location.OriginalString.TrimEnd('/'));
            }
        }
    }
}
