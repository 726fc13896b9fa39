using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// POST JSON that registers a store. It carries a Maps API key as a plain property.
    /// </summary>
    public class PublishMerchantRequest : Request
    {
        /// <summary>
        /// Nome da loja
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Cidade da loja
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Estado da loja
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Pais da loja
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Dominio da merchant na chave dominio.identificador
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Chave GoogleMaps ApiKey
        /// </summary>
        public string GoogleMapsApiKey { get; set; }

        public PublishMerchantRequest(string accessToken, string name, string city, string state, string country, string domain, string googleMapsApiKey)
            : this(accessToken)
        {
            Name = name;
            City = city;
            State = state;
            Country = country;
            Domain = domain;
            GoogleMapsApiKey = googleMapsApiKey;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, then adds auth.
        /// </summary>
        public PublishMerchantRequest(string accessToken)
            : this()
        {
            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// No auth is set here.
        /// </summary>
        public PublishMerchantRequest()
        {
            Method = RequestMethod.POST;
            ContentType = ContentType.Json;
        }
    }
}
