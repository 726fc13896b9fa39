/*
 * Builds a JSON POST request that carries a set of promotions to publish. A bearer token can be
 * given in the constructor.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class PublishPromotionsRequest : Request
    {
        /// <summary>
        /// Runs this() first, then passes the token to AddBearerAuthentication.
        /// </summary>
        public PublishPromotionsRequest(string accessToken) : this()
        {
            this.AddBearerAuthentication(accessToken);
        }

        public PublishPromotionsRequest()
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }

        public IEnumerable<Promotion> Promotions { get; set; }
    }
}
