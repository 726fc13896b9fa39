/*
 * Describes a credential login sent as a JSON POST. It is built from a user name and password,
 * from those plus customer and database data, or from an app token alone.
 */
using Consumer.Providers.Application.Models;

namespace Consumer.Auth.Provider.Models.Auth
{
    public class AuthenticateCredentialsRequest : Request
    {
        public string UserName { get; set; }
        public string Document { get; set; }
        public string Password { get; set; }
        public string AppToken { get; set; }
        public AuthExtraData ExtraData { get; set; }

        public AuthenticateCredentialsRequest() : base()
        {
            ContentType = Providers.Application.Models.ContentType.Json;
            Method = RequestMethod.POST;
        }

        /// <summary>
        /// Chains through the two-argument constructor to the default one, so JSON and POST are
        /// always set. ExtraData is created even when customerId and databaseId are both null, so
        /// HasExtraData then returns true.
        /// </summary>
        public AuthenticateCredentialsRequest(string userName, string password, int? customerId, string databaseId = null) : this(userName, password)
        {
            ExtraData = new AuthExtraData
            {
                CustomerId = customerId,
                DatabaseId = databaseId
            };
        }

        public AuthenticateCredentialsRequest(string userName, string password) : this()
        {
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// UserName, Password and ExtraData stay null.
        /// </summary>
        public AuthenticateCredentialsRequest(string appToken) : this()
        {
            AppToken = appToken;
        }

        public bool HasExtraData() => ExtraData != null;

        public class AuthExtraData
        {
            public int? CustomerId { get; set; }
            public string DatabaseId { get; set; }
        }
    }
}
