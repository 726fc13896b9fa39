using DeliveryIntegration.Domain.Models.CustomApi;
using DeliveryIntegration.Domain.Observability;
using System;
using System.Threading.Tasks;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Dados do Consumer que as integrações usam: ids de cliente, como obter o token do Consumer e o
    /// ambiente.
    /// </summary>
    public class ConsumerSettingsModel
    {
        public string ClientIdIfood { get; set; }
        public string ClientIdGestor { get; set; }
        /// <summary>Chamado sempre que um token de acesso do Consumer é necessário.</summary>
        public Func<Task<string>> GetAccessTokenCallback { get; set; }
        public IObservability Observability { get; set; }
        public bool ProductionEnvironment { get; set; }
    }

    /// <summary>Parâmetros da fábrica de serviços do hub.</summary>
    public class FactoryParam
    {
        public ConsumerSettingsModel ConsumerSettings { get; set; }
        public CustomApiProvider CustomApi { get; set; }
    }
}
