/*
 * Converts a property name to lowercase snake_case in one pass over the trimmed name. An
 * underscore goes before an uppercase letter that follows a lowercase letter or digit, or that is
 * followed by a lowercase letter or a space. Spaces turn into single underscores or disappear. For
 * example, "UserID" becomes "user_id" and "HTMLParser" becomes "html_parser". Letter and digit
 * tests use ASCII code ranges only, so accented or other non-ASCII letters never start a new word.
 */
using System;
using System.Text;
using System.Text.Json;

namespace Consumer.Core.Json
{
    public class JsonSnakeCaseNamingPolicy : JsonNamingPolicy
    {
        private readonly string _separator = "_";

        public override string ConvertName(string name)
        {
            // Null, empty and whitespace-only names all map to an empty string.
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
                return string.Empty;
            var s = name.Trim();
            var chars = s.AsSpan();
            var sb = new StringBuilder();
            // prev means "append the current character"; setting it to false skips exactly one
            // character and then resets.
            var prev = true;
            for (int i = 0; i < chars.Length; i++)
            {
                if (i != 0)
                {
                    var curSpace = chars[i] == ' ';
                    var prevSpace = chars[i - 1] == ' ';
                    var prevUnderscore = chars[i - 1] == '_';
                    var nextUpper = false;
                    var nextSpace = false;
                    var nextLower = false;
                    if (i + 1 != chars.Length)
                    {
                        nextUpper = chars[i + 1] > 64 && chars[i + 1] < 91;
                        nextLower = chars[i + 1] > 96 && chars[i + 1] < 123;
                        nextSpace = chars[i + 1] == ' ';
                    }

                    // A space next to another space, after an underscore or before an uppercase
                    // letter is dropped. In "First Name", the space vanishes and the separator
                    // comes from the uppercase N.
                    if (curSpace && (prevSpace || prevUnderscore || nextUpper || nextSpace))
                    {
                        prev = false;
                    }
                    else
                    {
                        var cUpper = chars[i] > 64 && chars[i] < 91;
                        var prevLower = chars[i - 1] > 96 && chars[i - 1] < 123;
                        var prevDigit = chars[i - 1] > 47 && chars[i - 1] < 58;
                        if (cUpper && (prevLower || prevDigit || nextLower || nextSpace || nextLower && !prevSpace))
                            sb.Append(_separator);
                        else
                        {
                            // A lone space between lowercase words becomes one underscore and is
                            // not itself copied, so "first name" becomes "first_name".
                            if (curSpace && !prevSpace && !nextSpace)
                            {
                                sb.Append(_separator);
                                prev = false;
                            }
                        }
                    }
                }

                if (prev)
                    sb.Append(chars[i]);
                else
                    prev = true;


            }

            // Lowercasing happens once at the end using the current culture, after all separators
            // are in place.
            return sb.ToString().ToLower();
        }
    }
}
