/*
 * Converts between plain text and WhatsApp-style markup. It builds and strips contact identifiers,
 * wraps content in formatting markers, and renders marked-up text as HTML tags, sharing only the
 * constant contact suffix.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
namespace Consumer.Common.Formatting {
    public class WhatsAppFormatting : ITextFormatting {
        private const string CONTACT_SUFFIX = "@c.us";

        public string ToContact(string text) {
            return "55" + text + CONTACT_SUFFIX;
        }
        public string RemoveContactSuffix(string contact) {
            // Removes every occurrence of the suffix, not only a trailing one.
            return contact.Replace(CONTACT_SUFFIX, "");
        }


        public string ToHtml(string text) {
            // Encoding runs first so the inserted tags stay unescaped. Each pattern needs
            // non-whitespace right after the opening marker and stays on one line, so "*hi*"
            // becomes "<b>hi</b>" but "* hi*" is left as is.
            return Regex.Replace(
                    Regex.Replace(
                    Regex.Replace(
                    Regex.Replace(
                    Regex.Replace(
                    WebUtility.HtmlEncode(text),
                    @"(?:\*)(?:(?!\s))((?:(?!\*|\n).)+)(?:\*)", "<b>$1</b>"),
                    @"(?:_)(?:(?!\s))((?:(?!\n|_).)+)(?:_)", "<i>$1</i>"),
                    @"(?:~)(?:(?!\s))((?:(?!\n|~).)+)(?:~)", "<s>$1</s>"),
                    @"(?:--)(?:(?!\s))((?:(?!\n|--).)+)(?:--)", "<u>$1</u>"),
                    @"(?:```)(?:(?!\s))((?:(?!\n|```).)+)(?:```)", "<tt>$1</tt>");
        }

        public string ToBold(string boldContent) {
            return new StringBuilder("*" + boldContent + "*").ToString();
        }
        public string ToBold(string boldContent, string[] others) {
            var toReturn = new StringBuilder("*" + boldContent + "*");
            // Extra strings follow the bold part unformatted, each after a space; an empty array
            // returns just the bold part.
            foreach (var other in others) {
                toReturn.Append((" " + other));
            }
            return toReturn.ToString();
        }
        public string ToItalic(string content) {
            return new StringBuilder("_" + content + "_").ToString();
        }
        public string ToMonospaceEscaped(string content) {
            // The verbatim string keeps the backslashes, so each marker is three backslash-escaped
            // backticks.
            return new StringBuilder(@"\`\`\`" + content + @"\`\`\`").ToString();
        }
    }
}
