/*
 * Contract yielding app information as a string inside a SingleResponse.
 */
using Consumer.CommonObjects.Responses;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IProviderKeetaService
    {
        Task<SingleResponse<string>> GetAppInfoAsync();
    }
}
