/*
 * Immutable pair of button text and fixed URL for a link button accepted in a template.
 */
namespace Consumer.Services.Meta.Templates
{
    public sealed class BotaoLinkFixo
    {
        public BotaoLinkFixo(string? texto, string? url)
        {
            Texto = texto;
            Url = url;
        }

        public string? Texto { get; }
        public string? Url { get; }
    }
}
