/*
 * Reads a bool leniently and writes it as a plain JSON true/false literal. A string token is tried
 * first as a UTF-8 bool, then as "1"/"0" or a case-insensitive "true"/"false". A number token is
 * read as a double. Any other token goes through the reader's bool accessor. Every exception is
 * swallowed and turns into false.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text;
using System.Buffers;
using System.Buffers.Text;

namespace Consumer.Core.Json
{
    public class JsonBooleanConverter : JsonConverter<bool>
    {
        public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            try
            {
                if (reader.TokenType == JsonTokenType.String)
                {
                    // A token split across buffer segments arrives as a ValueSequence, so it is
                    // copied into one array; otherwise the contiguous ValueSpan is used.
                    var span = (reader.HasValueSequence ? reader.ValueSequence.ToArray() : reader.ValueSpan);
                    // The span length check requires the whole token to parse, so text such as
                    // "trueX" falls through to the string fallback.
                    if (Utf8Parser.TryParse(span, out bool b, out int bytesConsumed)
                        && span.Length == bytesConsumed)
                    {
                        return b;
                    }
                    else
                    {
                        var value = reader.GetString();
                        switch (value.ToLower())
                        {
                            case "1":
                            case "true":
                                return true;
                            case "0":
                            case "false":
                                return false;
                            default:
                                // An unmatched string breaks out of the switch. It skips the
                                // number branch and reaches GetBoolean, which throws on a string
                                // token, so the catch returns false.
                                if (bool.TryParse(reader.GetString(), out b))
                                    return b;
                                else
                                    break;
                        }
                    }
                }

                if (reader.TokenType == JsonTokenType.Number)
                {
                    var number = reader.GetDouble();
                    // Only exact zero maps to false; 2, -1 and 0.5 all give true.
                    return (number == 0 ? 0 : 1) == 1;
                }

                return reader.GetBoolean();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
        {
            writer.WriteBooleanValue(value);
        }
    }
}
