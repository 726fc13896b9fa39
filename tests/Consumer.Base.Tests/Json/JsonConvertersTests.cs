/*
 * Pins down the JSON helpers: a lenient boolean reader, a date-only converter, an enum converter
 * keyed by Description attributes, the snake-case naming policy, and the Serialize, Deserialize,
 * ToJson, IsJson, ToQueryString and ToNameValueCollection extensions. Some tests plug a single
 * converter into fresh JsonSerializerOptions, so only that converter is in play. Others go through
 * the string and object extensions, whose own defaults are what the assertions check: camelCase
 * names, enums written as names, nulls skipped and lenient reading. No state is shared between
 * test classes, and each test builds its own input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using Consumer.Core.Json;
using Xunit;
using CoreJson = Consumer.Core.Json.JsonConverter;

namespace Consumer.Base.Tests.Json
{
    // Converters, naming policy and helpers of 009 Consumer.Core.Json.
    public class JsonBooleanConverterTests
    {
        /// <summary>
        /// The JSON key ativo is the camelCase form that the Serialize extension produces for
        /// Ativo, as the write test shows.
        /// </summary>
        private class Flag { public bool Ativo { get; set; } }

        /// <summary>
        /// Each row is wrapped as {"ativo":...}. Quoted text is compared without regard to case, a
        /// number is true whenever it is not zero, and null or any other text reads as false.
        /// </summary>
        [Theory]
        [InlineData("true", true)]
        [InlineData("false", false)]
        [InlineData("\"true\"", true)]
        [InlineData("\"TRUE\"", true)]
        [InlineData("\"False\"", false)]
        [InlineData("\"1\"", true)]
        [InlineData("\"0\"", false)]
        [InlineData("\"true1\"", false)]   // trailing text is not accepted by prefix
        [InlineData("\"sim\"", false)]     // unreadable string -> false
        [InlineData("2", true)]            // any non-zero number is true
        [InlineData("-0.5", true)]
        [InlineData("0", false)]
        [InlineData("null", false)]
        public void Read_is_lenient(string json, bool expected)
        {
            // The raw token is concatenated as it stands, so the quoted rows carry their own
            // escaped quotes.
            Assert.Equal(expected, ("{\"ativo\":" + json + "}").Deserialize<Flag>().Ativo);
        }

        [Fact]
        public void Write_is_a_json_boolean_and_round_trips()
        {
            var json = new Flag { Ativo = true }.Serialize();
            // Reading accepts strings and numbers, but writing emits the bare literal true, and
            // reading that back gives true again.
            Assert.Equal("{\"ativo\":true}", json);
            Assert.True(json.Deserialize<Flag>().Ativo);
        }
    }

    public class JsonDateOnlyConverterTests
    {
        /// <summary>
        /// Dia has no converter attribute, so the date-only format applies only when Options()
        /// registers JsonDateOnlyConverter.
        /// </summary>
        private class Dia { public DateTime Data { get; set; } }

        /// <summary>
        /// Fresh options on every call hold only the converter under test, with default naming,
        /// hence the key Data rather than data.
        /// </summary>
        private static JsonSerializerOptions Options()
        {
            var o = new JsonSerializerOptions();
            o.Converters.Add(new JsonDateOnlyConverter());
            return o;
        }

        [Fact]
        public void Write_drops_the_time()
        {
            // With 23:30 on 5 March, the expected output is just 2021-03-05: the time is dropped,
            // not rounded into the next day.
            var json = JsonSerializer.Serialize(new Dia { Data = new DateTime(2021, 3, 5, 23, 30, 0) }, Options());
            Assert.Equal("{\"Data\":\"2021-03-05\"}", json);
        }

        [Fact]
        public void Round_trip_keeps_the_date()
        {
            var dia = new Dia { Data = new DateTime(2021, 3, 5, 23, 30, 0) };
            // Serializing and then deserializing with the same options loses the 23:30 on the way
            // out, so the value read back is midnight of the same date.
            var back = JsonSerializer.Deserialize<Dia>(JsonSerializer.Serialize(dia, Options()), Options());
            Assert.Equal(new DateTime(2021, 3, 5), back.Data);
        }

        [Fact]
        public void Read_accepts_a_full_timestamp()
        {
            // Reading is wider than writing: a string with a T and a time part is parsed with the
            // time kept, 10:15 here.
            var back = JsonSerializer.Deserialize<Dia>("{\"Data\":\"2021-03-05T10:15:00\"}", Options());
            Assert.Equal(new DateTime(2021, 3, 5, 10, 15, 0), back.Data);
        }

        [Fact]
        public void Read_of_null_throws()
        {
            // DateTime is not nullable, so a JSON null has to fail; ThrowsAny accepts any
            // exception type.
            Assert.ThrowsAny<Exception>(() => JsonSerializer.Deserialize<Dia>("{\"Data\":null}", Options()));
        }
    }

    public class JsonEnumDescriptionConverterTests
    {
        /// <summary>
        /// Duplicada shares the description of SaiuEntrega, and Nenhuma, the zero value, has none;
        /// the read test relies on both.
        /// </summary>
        public enum Situacao
        {
            Nenhuma,
            [Description("Em preparo")] EmPreparo,
            [Description("Saiu para entrega")] SaiuEntrega,
            [Description("Saiu para entrega")] Duplicada,
        }

        private class Pedido { public Situacao Situacao { get; set; } }

        private static JsonSerializerOptions Options()
        {
            var o = new JsonSerializerOptions();
            // The converter is generic over the enum, so this instance handles only Situacao.
            o.Converters.Add(new JsonEnumDescriptionConverter<Situacao>());
            return o;
        }

        /// <summary>
        /// Wraps the raw token as the Situacao property, so each row goes through the converter on
        /// a real object.
        /// </summary>
        private static Situacao Read(string value) =>
            JsonSerializer.Deserialize<Pedido>("{\"Situacao\":" + value + "}", Options()).Situacao;

        /// <summary>
        /// Every row without a matching description falls back to Nenhuma, default(Situacao). That
        /// includes the number 1, which by value would be EmPreparo.
        /// </summary>
        [Theory]
        [InlineData("\"Em preparo\"", Situacao.EmPreparo)]
        [InlineData("\"EM PREPARO\"", Situacao.EmPreparo)]        // case-insensitive
        [InlineData("\"Saiu para entrega\"", Situacao.SaiuEntrega)] // first of duplicate descriptions
        [InlineData("\"Desconhecida\"", Situacao.Nenhuma)]         // unknown -> default
        [InlineData("\"\"", Situacao.Nenhuma)]                      // empty -> default
        [InlineData("null", Situacao.Nenhuma)]
        [InlineData("1", Situacao.Nenhuma)]                         // non-string -> default
        public void Read_by_description(string json, Situacao expected)
        {
            Assert.Equal(expected, Read(json));
        }

        [Fact]
        public void Write_uses_the_member_name()
        {
            // Writing emits the member name, not the description, so reading and writing use
            // different texts.
            Assert.Equal("{\"Situacao\":\"EmPreparo\"}",
                JsonSerializer.Serialize(new Pedido { Situacao = Situacao.EmPreparo }, Options()));
        }
    }

    public class JsonSnakeCaseNamingPolicyTests
    {
        /// <summary>
        /// Rows cover the boundaries the policy splits on: an upper-case letter after a lower-case
        /// letter or a digit, the end of an acronym before a capitalized word (HTMLParser), and
        /// inner spaces. Existing underscores are kept, surrounding spaces are trimmed, and blank
        /// or null input gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("UserId", "user_id")]
        [InlineData("user Id", "user_id")]
        [InlineData("user id", "user_id")]
        [InlineData("HTMLParser", "html_parser")]
        [InlineData("Order2Item", "order2_item")]
        [InlineData("ja_snake", "ja_snake")]
        [InlineData("  Nome  ", "nome")]
        [InlineData("   ", "")]
        [InlineData(null, "")]
        public void ConvertName(string name, string expected)
        {
            Assert.Equal(expected, new JsonSnakeCaseNamingPolicy().ConvertName(name));
        }

        [Fact]
        public void Used_as_naming_policy()
        {
            var o = new JsonSerializerOptions { PropertyNamingPolicy = new JsonSnakeCaseNamingPolicy() };
            // As PropertyNamingPolicy it is applied to every property name of the anonymous type,
            // so CodigoPedido becomes codigo_pedido and the value is left unchanged.
            Assert.Equal("{\"codigo_pedido\":7}", JsonSerializer.Serialize(new { CodigoPedido = 7 }, o));
        }
    }

    public class JsonDefaultsAndExtensionsTests
    {
        public enum Tipo { Mesa, Delivery }

        /// <summary>
        /// Item mixes an int, a string, an enum and an array, so the extension defaults can be seen
        /// on each kind of property.
        /// </summary>
        public class Item
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public Tipo Tipo { get; set; }
            public string[] Tags { get; set; }
        }

        [Fact]
        public void Serialize_defaults_camel_case_enum_names_and_skip_nulls()
        {
            // Nome and Tags are null and absent from the output, Id is camelCased, and Tipo is
            // written as its name rather than its number.
            Assert.Equal("{\"id\":1,\"tipo\":\"Delivery\"}", new Item { Id = 1, Tipo = Tipo.Delivery }.Serialize());
        }

        [Fact]
        public void Deserialize_defaults_are_lenient()
        {
            // The input has an upper-case key, an int given as a quoted string, a block comment
            // and a trailing comma. It still deserializes, so the defaults match names without
            // regard to case, read numbers from strings, skip comments and allow trailing commas.
            var item = "{\"ID\":\"5\", /* comentário */ \"tipo\":\"Mesa\",}".Deserialize<Item>();
            Assert.Equal(5, item.Id);
            Assert.Equal(Tipo.Mesa, item.Tipo);
        }

        [Fact]
        public void ToJson_and_IsJson()
        {
            // ToJson on null returns null, not the text null, and IsJson reports unparsable input
            // as false instead of throwing.
            Assert.Null(((object)null).ToJson());
            Assert.True("{\"id\":1}".IsJson<Item>());
            Assert.False("{id:".IsJson<Item>());
        }

        [Fact]
        public void ToQueryString_expands_arrays_and_encodes()
        {
            // Each array element becomes its own tags= pair, in order. With urlEncode the space in
            // a b turns into +; without it the value is copied raw. A null object gives an empty
            // string.
            var item = new Item { Id = 3, Nome = "a b", Tags = new[] { "x", "y" } };
            Assert.Equal("id=3&nome=a b&tipo=Mesa&tags=x&tags=y", item.ToQueryString());
            Assert.Equal("id=3&nome=a+b&tipo=Mesa&tags=x&tags=y", item.ToQueryString(urlEncode: true));
            Assert.Equal(string.Empty, ((object)null).ToQueryString());
        }

        [Fact]
        public void ToNameValueCollection_flattens()
        {
            // Here Nome is null and left out, while Tipo still appears as Mesa, its default value.
            // So null properties are skipped but default values are not.
            var pairs = new Item { Id = 3, Tags = new[] { "x", "y" } }.ToNameValueCollection().ToList();
            Assert.Equal(new[]
            {
                new KeyValuePair<string, string>("id", "3"),
                new KeyValuePair<string, string>("tipo", "Mesa"),
                new KeyValuePair<string, string>("tags", "x"),
                new KeyValuePair<string, string>("tags", "y"),
            }, pairs);
            // A null source yields an empty sequence rather than null or an exception.
            Assert.Empty(((object)null).ToNameValueCollection());
        }
    }
}
