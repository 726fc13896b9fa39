/*
 * Unit tests for the shared helpers: lenient conversion of database-style values, Brazilian phone
 * and document formatting and validation, a holiday calendar with work-day and time-zone shifts,
 * number and text formatting, property mapping by name, and enumeration listing. The classes share
 * no state. Theory rows pair inputs with expected results, and the time-zone tests pass
 * DateTime.Now as the reference instant.
 */
using System;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using Xunit;

namespace Consumer.Base.Tests
{
    public class HelperConversionTests
    {
        [Fact]
        public void NoValueReadsAsDefaultOrNull()
        {
            // DBNull and null read as 0 or null, unparsable text becomes 0m instead of throwing,
            // and an empty string gives '\0'.
            Assert.Equal(0, Helper.ToInt32(DBNull.Value));
            Assert.Null(Helper.ToInt32OrNull(null));
            Assert.Null(Helper.ToDecimalOrNull("  "));
            Assert.Equal(0m, Helper.ToDecimal("abc"));
            Assert.Equal(string.Empty, Helper.ToStringOrEmptyString(DBNull.Value));
            Assert.Null(Helper.ToStringOrNull(DBNull.Value));
            Assert.Null(Helper.ToDateTimeOrNull(DBNull.Value));
            Assert.Equal('\0', Helper.ToChar(""));
        }

        [Fact]
        public void ValuesAreConverted()
        {
            // Spaces are trimmed before parsing, a long narrows to short, and an enum converts to
            // its number (Saturday is 6). ToChar takes the first character. Rounding 2.345 gives
            // 2.35, so midpoints round away from zero, where banker's rounding would give 2.34.
            Assert.Equal(12, Helper.ToInt32(" 12 "));
            Assert.Equal((short)65, Helper.ToInt16(65L));
            Assert.Equal(6, Helper.ToInt32(DayOfWeek.Saturday));
            Assert.Equal('S', Helper.ToChar("SN"));
            Assert.Equal(2.35m, Helper.ToDecimalRound(2.345m, 2));
        }

        [Theory]
        [InlineData("S", true)]
        [InlineData("n", false)]
        [InlineData("true", true)]
        [InlineData((short)1, true)]
        [InlineData(0, false)]
        public void ToBoolean_ReadsFlagsTextAndNumbers(object valor, bool esperado)
        {
            // S/N flags are read in either case, "true" is read as text, and numbers of any
            // integral type are accepted, with nonzero meaning true.
            Assert.Equal(esperado, Helper.ToBoolean(valor));
        }

        [Fact]
        public void ToBooleanSN_OnlySIsTrue()
        {
            // Only S, in either case, is true here; "true" and DBNull are false. ToBooleanOrNull
            // keeps null as null.
            Assert.True(Helper.ToBooleanSN("s"));
            Assert.False(Helper.ToBooleanSN("true"));
            Assert.False(Helper.ToBooleanSN(DBNull.Value));
            Assert.Null(Helper.ToBooleanOrNull(null));
        }

        [Fact]
        public void TextHelpers()
        {
            // Truncate keeps null as null. EhValido accepts "SP" at length 2 and rejects " 1 ".
            // RemoveDuplicateSpaces collapses runs of spaces. ToUpperAllFirstChar capitalises each
            // word and lowers the rest. The Pix filter strips accents and drops ! and * but keeps
            // spaces and the hyphen. IsBetween includes the upper bound.
            Assert.Equal("abc", "abcdef".Truncate(3));
            Assert.Null(((string)null).Truncate(3));
            Assert.True(Helper.EhValido("SP", 2));
            Assert.False(Helper.EhValido(" 1 ", 2));
            Assert.Equal("a, b", Helper.RemoveDuplicateSpaces("a,   b"));
            Assert.Equal("Cartao De Credito", Helper.ToUpperAllFirstChar("CARTAO DE credito"));
            Assert.Equal("PAGAMENTO PIX - JOAO", Helper.FiltrarCaracteresPix("PAGAMENTO PIX - JOÃO!*"));
            Assert.True(Helper.IsBetween(5, 1, 5));
            Assert.False(Helper.IsBetween(0, 1, 5));
        }
    }

    public class PhoneAndDocumentTests
    {
        [Theory]
        [InlineData("(11) 98765-4321", "(11) 98765-4321")]
        [InlineData("11 98765 4321", "(11) 98765-4321")]
        [InlineData("+55 11 3333-4444", "(11) 3333-4444")]
        [InlineData("011 3333 4444", "(11) 3333-4444")]
        [InlineData("3333-4444", "3333-4444")]
        [InlineData(null, "")]
        public void FormatarTelefone_GivesOneFormForEqualNumbers(string entrada, string esperado)
        {
            // Spaces, a +55 country prefix and a leading trunk 0 all normalise to "(area) number".
            // Nine-digit numbers split 5-4 and eight-digit numbers split 4-4, a number without an
            // area code is left as given, and null gives "".
            Assert.Equal(esperado, Helper.FormatarTelefone(entrada));
        }

        [Fact]
        public void E164_PutsCountryCodeInFront()
        {
            // For BR, +55 is prepended, and a 55 already in the input is not doubled. Any other
            // country throws NotSupportedException.
            Assert.Equal("+5511987654321", Helper.RetornaTelefoneFormatoE164("(11) 98765-4321", "BR"));
            Assert.Equal("+5511987654321", Helper.RetornaTelefoneFormatoE164("55 11 98765-4321", "BR"));
            Assert.Throws<NotSupportedException>(() => Helper.RetornaTelefoneFormatoE164("1", "US"));
        }

        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("52998224726", false)]
        [InlineData("111.111.111-11", false)]
        public void ValidaCPF(string cpf, bool valido)
        {
            // Changing the last digit makes the number fail. A number of one repeated digit is
            // rejected even though its check digits work out.
            Assert.Equal(valido, Helper.ValidaCPF(cpf));
        }

        [Fact]
        public void Cnpj_ValidatedAndFormatted()
        {
            // VerificaCNPJ works on bare digits. FormatarCPFouCNPJ applies the CPF mask to an
            // 11-digit input.
            Assert.True("11.222.333/0001-81".ValidaCNPJ());
            Assert.False("11.222.333/0001-80".ValidaCNPJ());
            Assert.True(CnpjExtensions.VerificaCNPJ("11222333000181"));
            Assert.False(CnpjExtensions.VerificaCNPJ("11111111111111"));
            Assert.Equal("11.222.333/0001-81", "11222333000181".FormatarCNPJ());
            Assert.Equal("529.982.247-25", "52998224725".FormatarCPFouCNPJ());
        }
    }

    public class CalendarTests
    {
        [Theory]
        [InlineData("2024-12-25", true)]
        [InlineData("2024-02-13", true)]   // Carnival Tuesday (Easter 2024-03-31)
        [InlineData("2024-05-30", true)]   // Corpus Christi
        [InlineData("2024-11-20", true)]
        [InlineData("2023-11-20", false)]
        [InlineData("2024-03-28", false)]
        public void IsHoliday(string data, bool feriado)
        {
            // Covers fixed holidays and Easter-based ones (Carnival Tuesday and Corpus Christi).
            // One day and month counts as a holiday in one year but not in the year before, so the
            // calendar depends on the year.
            Assert.Equal(feriado, Helper.IsHoliday(DateTime.Parse(data)));
        }

        [Fact]
        public void NextWorkDay_SkipsWeekendsAndHolidays()
        {
            // A working day returns itself. Good Friday skips over the weekend to Monday, and a
            // holiday moves to the next day.
            Assert.Equal(new DateTime(2024, 3, 27), Helper.NextWorkDay(new DateTime(2024, 3, 27)));
            Assert.Equal(new DateTime(2024, 4, 1), Helper.NextWorkDay(new DateTime(2024, 3, 29)));   // Good Friday + weekend
            Assert.Equal(new DateTime(2024, 12, 26), Helper.NextWorkDay(new DateTime(2024, 12, 25)));
        }

        [Fact]
        public void DayBoundsAndFriendlyDifference()
        {
            // The end of the day is 23:59:59.999. Friendly differences are empty under a minute,
            // and 130 minutes reads as 2 × 60 + 10, "2 h 10 min".
            var d = new DateTime(2020, 9, 21, 10, 30, 0);
            Assert.Equal(new DateTime(2020, 9, 21), d.RetornarPrimeiroMinutoDoDia());
            Assert.Equal(new DateTime(2020, 9, 21, 23, 59, 59, 999), d.FormatarDataHoraTermino());
            Assert.Equal(new DateTime(2020, 9, 30), d.RetornarUltimoDiaDoMes());
            Assert.Equal("", Helper.ToDateTimeDiffAmigavel(d, d.AddSeconds(30)));
            Assert.Equal("5 min", Helper.ToDateTimeDiffAmigavel(d, d.AddMinutes(5)));
            Assert.Equal("2 h 10 min", Helper.ToDateTimeDiffAmigavel(d, d.AddMinutes(130)));
        }

        [Theory]
        [InlineData("SP", null, -3)]
        [InlineData("am", "Manaus", -4)]
        [InlineData("AM", "Eirunepé", -5)]
        [InlineData("AC", null, -5)]
        [InlineData("PE", "Fernando de Noronha", -2)]
        [InlineData("XX", null, -3)]
        public void FusoHorario_ByUfAndCity(string uf, string cidade, int horas)
        {
            // The state code is matched in either case, and a city overrides its state for AM and
            // PE. An unknown state falls back to -3.
            Assert.Equal(horas, new FusoHorarioHelper().ObterFusoEmHoras(DateTime.Now, uf, cidade));
        }

        [Fact]
        public void FusoHorario_FormattedAsOffset()
        {
            Assert.Equal("-04:00", new FusoHorarioHelper().ObterFuso(DateTime.Now, "MT"));
            // The operating-system offset depends on the machine, so only its "±hh:mm" shape is
            // checked.
            Assert.Matches(@"^[+-]\d{2}:\d{2}$", new FusoHorarioHelper().ObterFusoSistemaOperacional(DateTime.Now));
        }

        [Fact]
        public void FromBrasiliaTimeTo_ShiftsByTheZoneDifference()
        {
            var brasilia = new DateTime(2024, 1, 10, 12, 0, 0);
            // The shift is relative to Brasília at -3: MT at -4 is one hour earlier and AC at -5
            // is two hours earlier.
            Assert.Equal(new DateTime(2024, 1, 10, 11, 0, 0), brasilia.FromBrasiliaTimeTo("MT"));
            Assert.Equal(new DateTime(2024, 1, 10, 10, 0, 0), brasilia.FromBrasiliaTimeTo("AC"));
        }

        [Fact]
        public void FromBrasiliaTime_IgnoresTheKindOfTheValue()
        {
            var brasilia = new DateTime(2024, 1, 10, 12, 0, 0, DateTimeKind.Utc);
            // Although the value is marked Utc, it is treated as Brasília time: converting to UTC
            // adds 3 hours, and converting to MT still subtracts 1.
            Assert.Equal(new DateTime(2024, 1, 10, 15, 0, 0), brasilia.FromBrasiliaTimeToLocal(TimeZoneInfo.Utc));
            Assert.Equal(new DateTime(2024, 1, 10, 11, 0, 0), brasilia.FromBrasiliaTimeTo("MT"));
        }
    }

    public class ValueFormattingTests
    {
        [Theory]
        [InlineData(2.349, 2, 2.34)]
        [InlineData(-2.349, 2, -2.34)]
        [InlineData(1.23456, 4, 1.2345)]
        public void Truncar_CutsTowardsZero(double valor, int casas, double esperado)
        {
            // The double rows are cast to decimal. Extra digits are dropped toward zero, so -2.349
            // becomes -2.34 rather than -2.35.
            Assert.Equal((decimal)esperado, FormatacaoHelper.Truncar((decimal)valor, casas));
        }

        [Fact]
        public void TruncarValor_ActuallyRoundsHalfAway()
        {
            // Despite its name, TruncarValor rounds: 2.345 gives 2.35.
            Assert.Equal(2.35m, 2.345m.TruncarValor());
        }

        [Fact]
        public void JoinsAndQueryStrings()
        {
            // Concatenar skips nulls. GetQueryString prefixes "?" and joins pairs with "&".
            Assert.Equal("A,B", FormatacaoHelper.Concatenar(new[] { "A", null, "B" }, ","));
            Assert.Equal("?a=1&b=2", new[] { new System.Collections.Generic.KeyValuePair<string, string>("a", "1"), new System.Collections.Generic.KeyValuePair<string, string>("b", "2") }.GetQueryString());
            Assert.Equal("0042", ((short)42).PreencherComZerosEsquerda(4));
            Assert.Equal("acao", FormatacaoHelper.RemoverAcentos("ação"));
        }
    }

    public class MappingAndEnumerationTests
    {
        /// <summary>
        /// Source names are upper case and the types differ (short? to int, string to enum), so
        /// MapObject must match names ignoring case and convert values.
        /// </summary>
        private class Entidade { public int CODIGO { get; set; } public short? QTD { get; set; } public string NOME { get; set; } public string STATUS { get; set; } }
        private class Modelo { public int Codigo { get; set; } public int Qtd { get; set; } public string Nome { get; set; } public DayOfWeek Status { get; set; } public int Extra { get; set; } = 7; }

        [Fact]
        public void MapObject_CopiesByNameIgnoringCase()
        {
            // "Monday" parses into the enum, and Extra has no source property, so it keeps its
            // initialiser of 7. A null QTD maps to 0, and a null source maps to null.
            var m = new Entidade { CODIGO = 5, QTD = 3, NOME = "x", STATUS = "Monday" }.MapObject<Modelo>();

            Assert.Equal(5, m.Codigo);
            Assert.Equal(3, m.Qtd);
            Assert.Equal("x", m.Nome);
            Assert.Equal(DayOfWeek.Monday, m.Status);
            Assert.Equal(7, m.Extra);
            Assert.Equal(0, new Entidade { QTD = null }.MapObject<Modelo>().Qtd);
            Assert.Null(((object)null).MapObject<Modelo>());
        }

        [Fact]
        public void ParametrosEnum_AllMembersInOrderWithNonEmptyDefaultsOfTheirType()
        {
            // Members come back in declaration order with distinct Parametro keys.
            // Convert.ChangeType throws on bad text, so the NotNull check shows that each
            // non-empty bool or int default parses.
            var todos = Enumeration.GetAll<ParametrosEnum>().ToList();

            Assert.Same(ParametrosEnum.MeldaniaVersao, todos[0]);
            Assert.Equal(todos.Count, todos.Select(p => p.Parametro).Distinct().Count());
            Assert.Contains(todos, p => p.Parametro == "IvaAtivo");
            foreach (var p in todos.Where(p => (p.Tipo == typeof(bool) || p.Tipo == typeof(int)) && p.ValorDefault != ""))
                Assert.NotNull(Convert.ChangeType(p.ValorDefault, p.Tipo));
        }

        [Fact]
        public void EnumHelper_DescriptionOrName()
        {
            // A member with a description yields that text, and one without yields its ToString
            // name. ObterPlataforma maps an order origin to its sales platform.
            Assert.Equal("Comanda Mobile", EnumHelper.GetDescription(PedidoOrigens.ComandaMobile));
            Assert.Equal(PlataformaVendaProdutos.Online.ToString(), EnumHelper.GetDescription(PlataformaVendaProdutos.Online));
            Assert.Equal(PlataformaVendaProdutos.ComandaMobile, PedidoOrigens.ComandaMobile.ObterPlataforma());
        }
    }
}
