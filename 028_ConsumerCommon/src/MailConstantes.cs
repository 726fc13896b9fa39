/*
 * Exposes the support mailbox address as a read-only static property.
 */
namespace Consumer.Common
{
    public static class MailConstantes
    {
        public static string Suporte { get => "suporte@loja-pdv.example"; }
    }
}
