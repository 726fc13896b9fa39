/*
 * Settings object that pairs an integer Code with User and Password strings.
 */
namespace Consumer.ServiceAbstractions.Services.Auth.AuthModels
{
    public class ConsumerAuthSettings
    {
        public int Code { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

    }
}
