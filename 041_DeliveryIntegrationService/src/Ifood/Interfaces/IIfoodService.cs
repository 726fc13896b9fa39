using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Ifood.Interfaces
{
    /// <summary>
    /// Linking the store to iFood: the link the user opens to get a code, and the exchange of that
    /// code for the access token.
    /// </summary>
    public interface IIfoodService
    {
        Task<string> SolicitarUrlCodigoVinculo();
        /// <summary>True when iFood accepted the code and the token was saved.</summary>
        Task<bool> AutorizarTokenAcesso(string authorizationCode);
    }
}
