/*
 * Access token, account identifier and phone-number identifier for the Meta integration.
 */
namespace Consumer.ServiceAbstractions.Services.Meta.MetaModels
{
    public class MetaConfigurations
    {
        public string AccessToken { get; set; }
        public string WabaId { get; set; }
        public string PhoneNumberId { get; set; }
    }
}
