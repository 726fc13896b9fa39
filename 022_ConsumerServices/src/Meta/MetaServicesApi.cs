/*
 * Builds a MetaCloudApi client from the Meta settings stored through the factory's Meta service.
 * The MetaCloudApi property stays null when the settings can't be read or when the caller asks not
 * to start the service.
 */
using MetaCloud.Api.Services;
using Consumer.ServiceAbstractions.Services;

namespace Consumer.Services.Meta
{
    public class MetaServicesApi
    {
        public MetaCloudApi MetaCloudApi { get; private set; }

        public MetaServicesApi(IServiceFactory factory)
        {
            Inicializar(factory);
        }
        
        public MetaServicesApi(ServiceAbstractions.Services.IServiceFactory factory, bool iniciarServico) {
            if (iniciarServico) {
                Inicializar(factory);
            }
        }

        /// <summary>
        /// Only a successful read that returns a model creates the client. Individual settings
        /// inside that model may still be null.
        /// </summary>
        private void Inicializar(IServiceFactory factory)
        {
            var metaConfig = factory.CriarMetaService().GetMetaConfigurations();
            if (metaConfig.Success && metaConfig.Model != null)
            {
                var configuration = metaConfig.Model;
                MetaCloudApi = new MetaCloudApi(metaConfig.Model.AccessToken,
                    configuration.PhoneNumberId,
                    configuration.WabaId);
            }
        }
    }
}
