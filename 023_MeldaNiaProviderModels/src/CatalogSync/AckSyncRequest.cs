using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    /// <summary>
    /// Avança o cursor do operador do feed (último sequence processado).
    /// </summary>
    public class AckSyncRequest : Request
    {
        /// <summary>
        /// Absolute position, not a delta, so sending the same value again targets the same cursor.
        /// </summary>
        public long LastSequence { get; set; }

        /// <summary>
        /// Marked idempotent because every attempt sends the same absolute LastSequence.
        /// </summary>
        public AckSyncRequest(string accessToken, long lastSequence)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);
            LastSequence = lastSequence;
            IsIdempotent = true;
        }
    }
}
