/*
 * Stores and reads the three WhatsApp Cloud API settings (access token, WABA id and phone number
 * id) as encrypted text configuration entries. It also forwards customer-data lookups to the chat
 * bot message service. Saving encrypts each value with the fixed SENHA key before handing it to
 * the text configuration service. Reading fetches each entry and decrypts it with the same key, so
 * both directions must keep that key for stored values to stay readable. The public methods wrap
 * the private helpers and turn any exception into a logged, failed response.
 */
using System.Runtime.CompilerServices;

namespace Consumer.Services.Meta
{
    using Consumer.CommonObjects.Responses;
    using Consumer.ServiceAbstractions.Services;
    using Consumer.ServiceAbstractions.Services.Meta;
    using Consumer.ServiceAbstractions.Services.Meta.MetaModels;
    using System;
    using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels;
    using Consumer.Common.Crypto;
    using Consumer.CommonObjects.Logging;
    using Consumer.Utils.Extensions.Logging;

    public class MetaService : ServiceUnit, IMetaService
    {
        public static readonly string UrlIncorporar = "https://portal.example/integracao-whatsapp";
        
        private const string SENHA = "<CONFIG_ENCRYPTION_PASSWORD>";

        #region Constructors
        #endregion

        #region Public Methods
        public const string MetaAppId = "<META_APP_ID>";

        /// <summary>
        /// Returns null when the lookup fails or when the stored value is null or empty. With
        /// decriptar set, a FormatException from decryption is logged and the stored text is
        /// returned as it is, so a value saved without encryption still comes back. Other
        /// exceptions propagate to the caller.
        /// </summary>
        private string GetConfigurationInternal(ConfiguracoesTexto key, bool decriptar)
        {
            string retorno = null;
            var response = SrvFactory.CriarConfiguracaoTextoService().SelecionarValor(key);
            if (!response.Success) return retorno;

            if (string.IsNullOrEmpty(response.Model)) return retorno;

            if (decriptar)
            {
                try
                {
                    retorno = CryptoUtility.Decrypt(response.Model, SENHA);
                }
                catch (FormatException e)
                {
                    Logger?.WriteError(e.Message);
                    retorno = response.Model;
                }
            }
            else
            {
                retorno = response.Model;
            }
            return retorno;
        }

        /// <summary>
        /// Encrypts all three values before saving any of them, so an encryption exception stops
        /// the method before anything is written. The saves then run in the order WABA id, access
        /// token, phone number id.
        /// </summary>
        private void SaveMetaConfigurationsInternal(MetaConfigurations metaConfigurations)
        {
            var metaAccessToken = CryptoUtility.Encrypt(metaConfigurations.AccessToken, SENHA);
            var metaWabaId = CryptoUtility.Encrypt(metaConfigurations.WabaId, SENHA);
            var metaPhoneNumberId = CryptoUtility.Encrypt(metaConfigurations.PhoneNumberId, SENHA);

            var configuracaoTextoService = SrvFactory.CriarConfiguracaoTextoService();
            configuracaoTextoService.Salvar(ConfiguracoesTexto.MetaWabaId, metaWabaId);
            configuracaoTextoService.Salvar(ConfiguracoesTexto.MetaAccessToken, metaAccessToken);
            configuracaoTextoService.Salvar(ConfiguracoesTexto.MetaPhoneNumberId, metaPhoneNumberId);
        }

        /// <summary>
        /// Always returns an object. Any setting that is missing or could not be read comes back as
        /// null in its property.
        /// </summary>
        private MetaConfigurations ReadConfigurationsInternal()
        {
            return new MetaConfigurations
            {
                AccessToken = GetConfigurationInternal(ConfiguracoesTexto.MetaAccessToken, true),
                WabaId = GetConfigurationInternal(ConfiguracoesTexto.MetaWabaId, true),
                PhoneNumberId = GetConfigurationInternal(ConfiguracoesTexto.MetaPhoneNumberId, true),
            };
        }

        /// <summary>
        /// Any exception from encryption or saving is logged and returned as a failed response
        /// instead of being thrown.
        /// </summary>
        public IExecutionResponse SaveMetaConfigurations(MetaConfigurations metaConfigurations)
        {
            try
            {
                SaveMetaConfigurationsInternal(metaConfigurations);
                return new ExecutionResponse();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        public SingleResponse<MetaConfigurations> GetMetaConfigurations()
        {
            try
            {
                return new SingleResponse<MetaConfigurations>(ReadConfigurationsInternal());
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<MetaConfigurations>(e);
            }
        }
        
        /// <summary>
        /// Passes the call straight through to the chat bot message service, with no exception
        /// handling of its own.
        /// </summary>
        public SingleResponse<ServiceAbstractions.Services.Crm.Diversos.DadosMensagem> GetCustomerData(int codCliente)
        {
            return SrvFactory.CriarChatBotMessageService().RetornarDados(codCliente);
        }
        #endregion
    }
}
