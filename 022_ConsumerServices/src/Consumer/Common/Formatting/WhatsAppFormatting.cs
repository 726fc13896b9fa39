/*
 * Converts between contact identifiers and plain numbers, and between WhatsApp-style markers and
 * HTML tags. ToHtml runs five regex passes in a fixed order: bold, italic, strikethrough,
 * underline, monospace. Each pass reads the output of the pass before it. The To* helpers go the
 * other way and wrap text in the markers.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Consumer.Common.Formatting
{
    public class WhatsAppFormatting : ITextFormatting
    {
        public string ToContact(string text)
        {
            string contact = "55" + text + "@c.us";

            return contact;
        }

        public string RemoveContactSuffix(string contact)
        {
            // This removes every "@c.us" anywhere in the string but leaves the "55" prefix added
            // by ToContact.
            string text = contact.Replace("@c.us", "");

            return text;
        }

        public string ToHtml(string text)
        {
            //Negrito
            text = Regex.Replace(text, @"(?:\*)(?:(?!\s))((?:(?!\*|\n).)+)(?:\*)",
                delegate (Match m) {
                    return "<b>" + m.Groups[1].Value + "</b>";
                });

            //Itálico
            text = Regex.Replace(text, @"(?:_)(?:(?!\s))((?:(?!\n|_).)+)(?:_)",
                delegate (Match m) {
                    return "<i>" + m.Groups[1].Value + "</i>";
                });

            //Tachado
            text = Regex.Replace(text, @"(?:~)(?:(?!\s))((?:(?!\n|~).)+)(?:~)",
                delegate (Match m) {
                    return "<s>" + m.Groups[1].Value + "</s>";
                });

            //Sublinhado
            text = Regex.Replace(text, @"(?:--)(?:(?!\s))((?:(?!\n|--).)+)(?:--)",
                delegate (Match m) {
                    return "<u>" + m.Groups[1].Value + "</u>";
                });

            //Monoespaçado
            text = Regex.Replace(text, @"(?:```)(?:(?!\s))((?:(?!\n|```).)+)(?:```)",
                delegate (Match m) {
                    return "<tt>" + m.Groups[1].Value + "</tt>";
                });


            return text;
        }

        public string ToBold(string boldContent)
        {
            var sb = new StringBuilder("*"+ boldContent + "*");
            return sb.ToString();
        }

        public string ToBold(string boldContent, string[] others)
        {
            var sb = new StringBuilder("*" + boldContent + "*");
            // Each extra item is appended after a space, so ("x", ["a","b"]) gives "*x* a b". A
            // null array throws when the foreach runs.
            foreach (var item in others)
            {
                sb.Append(" " + item);
            }
            return sb.ToString();
        }

        public string ToItalic(string content)
        {
            var sb = new StringBuilder("_" + content + "_");
            return sb.ToString();
        }

        public string ToMonospaceEscaped(string content)
        {
            // The C# literal produces a backslash before each backtick, so "x" becomes
            // \`\`\`x\`\`\` rather than a raw monospace block.
            var result = new StringBuilder("\\`\\`\\`" + content + "\\`\\`\\`");
            return result.ToString();
        }
    }
}
