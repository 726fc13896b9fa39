/*
 * Holds two suffix strings: LinkedID is a property read at run time, while CONTACT_SUFFIX is a
 * const compiled into its callers.
 */
namespace Consumer.ServiceAbstractions.Services.ChatBots
{
    public static class WhatsAppConstants
    {
        public static string LinkedID => "@lid";
        public const string CONTACT_SUFFIX = "@c.us";
    }
}
