/*
 * Builds an authenticated JSON POST carrying a single Enabled flag, taken from the constructor
 * argument.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class SetLiveSyncEnabledRequest : Request
    {
        public bool Enabled { get; set; }

        public SetLiveSyncEnabledRequest(string accessToken, bool enabled)
        {
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.POST;
            this.AddBearerAuthentication(accessToken);

            this.Enabled = enabled;

            // Idempotente: repetir com o mesmo valor e inofensivo.
            this.IsIdempotent = true;
        }
    }
}
