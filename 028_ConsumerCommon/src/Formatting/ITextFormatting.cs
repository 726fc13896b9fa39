namespace Consumer.Common.Formatting
{
    /// <summary>
    /// Markup and contact ids of a messaging channel.
    /// </summary>
    public interface ITextFormatting
    {
        string ToContact(string text);

        string ToBold(string boldContent);

        string ToItalic(string content);

        string ToMonospaceEscaped(string content);
    }
}
