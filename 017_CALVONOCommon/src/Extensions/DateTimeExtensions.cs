/*
 * Extension methods that turn DateTime values into fixed-pattern strings and long numbers, parse
 * strings back into dates, and clamp a date to the start or end of its day or month. They also
 * move wall-clock times between the fixed UTC-3 offset and local, UTC or helper-supplied offsets.
 * Most formatters are thin wrappers around DateTime.ToString with custom patterns, and several
 * overloads delegate to a sibling with a default separator or time zone. The only shared state is
 * the OffsetBrasilia constant and a lazily created FusoHorarioHelper that FromBrasiliaTimeTo
 * reuses. DateTimeFormatOptions exposes .NET standard format specifiers for callers to pass to
 * ToString.
 */
using CALVONO.Common.Extensions;
using System;
using System.Globalization;
using System.Text;

namespace CALVONO.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Defines an offset of Time for Brasilia's timezone (-3). This property is needed because of its constant.
        /// </summary>
        private static readonly TimeSpan OffsetBrasilia = new TimeSpan(-3, 0, 0);

        /// <summary>
        /// Defines the timezone help for the current date.
        /// </summary>
        private static FusoHorarioHelper fusoHelper;

        /// <summary>
        /// Converts a value to Local timezone under a provided condition.
        /// </summary>
        /// <param name="date">The date instance.</param>
        /// <param name="condition">The condition.</param>
        /// <returns>A local date value under the condition when it's true, otherwise well return the given value.</returns>
        public static DateTime ToLocalTimeIf(this DateTime date, bool condition)
        {
            // When the condition is false the value is returned untouched, including its Kind.
            if (!condition)
            {
                return date;
            }

            // ToLocalTime treats an Unspecified Kind as UTC and leaves a Local Kind unchanged, so
            // the result depends on how the caller built the date.
            return date.ToLocalTime();
        }

        /// <summary>
        /// Converts a DateTime value to a string that contains only numbers.
        /// </summary>
        /// <param name="valor">Specifies the DateTime value.</param>
        /// <returns>The converted value with only numbers.</returns>
        public static string SomenteNumeros(this DateTime valor)
        {
            // Return a string with only numbers that represent a DateTime instance.
            // This format is following: year(4) + month(2) + day(2) + hour(2) + minutes(2) + seconds(2).
            return valor.ToString("yyyyMMddHHmmss");
        }

        public static string ToStringBR(this DateTime self)
        {
            // With no format argument this uses the general "G" pattern of pt-BR, e.g. "21/09/2020
            // 10:00:00". A new CultureInfo is built on every call.
            return self.ToString(new CultureInfo("pt-BR"));
        }

        /// <summary>
        /// Converts a date time instance into an universal (ISO8601) date time with the string format.
        /// </summary>
        /// <param name="valor">The date time instance.</param>
        /// <param name="includeFaction">True for included miliseconds on the result or false otherwise.</param>
        /// <returns>An universal (ISO8601) date time formatted string.</returns>
        public static string ToStringUniversal(this DateTime valor, bool includeFaction = false)
        {
            // In custom patterns ':' is replaced by the current culture's time separator, while
            // 'T' and '-' are copied literally.
            var formatter = "yyyy-MM-ddTHH:mm:ss";
            if (includeFaction)
            {
                // ".ffff" adds four fractional digits (ten-thousandths of a second), e.g.
                // 2020-09-21T10:00:00.1234, not just milliseconds.
                formatter += ".ffff";
            }

            return valor.ToString(formatter);
        }

        /// <summary>
        /// Converts a string into a datetime instance from an universal (ISO8601) date time with the string format.
        /// </summary>
        /// <param name="valor">A valid universal (ISO8601) string date time representation.</param>
        /// <returns>The parsed date time instance.</returns>
        public static DateTime FromStringUniversal(this string valor)
        {
            // Try to process the string parsing into a valid date time.
            if (!DateTime.TryParse(valor, out var result))
            {
                // Parsing was not successfull, that's why the default value is the today date.
                result = DateTime.Today;
            }

            // TryParse follows the current culture and accepts more than ISO 8601. On failure the
            // result is today at midnight, so callers cannot tell a bad string from a real date of
            // today.
            return result;
        }

        /// <summary>
        /// Gets a universal representation for an instance of a DateTime as String.
        /// </summary>
        /// <param name="self">The instance in context.</param>
        /// <returns><paramref name="self"/> as an universal date string.</returns>
        public static string ToStringUniversalDate(this DateTime self)
        {
            return self.ToStringUniversalDate("-");
        }

        public static string ToStringUniversalDate(this DateTime self, string separador)
        {
            // The separator is spliced into the format pattern unescaped, so "/" becomes the
            // culture's date separator and letters would be read as format specifiers.
            return self.ToString("yyyy" + separador + "MM" + separador + "dd");
        }

        public static string ToTimeHM(this DateTime self, string separador)
        {
            return self.ToString("HH" + separador + "mm");
        }

        public static string ToTimeHMS(this DateTime self, string separador)
        {
            return self.ToString("HH" + separador + "mm" + separador + "ss");
        }

        public static string ToStringUniversalDateTime(this DateTime self)
        {
            var date = self.ToStringUniversalDate("-");
            // An empty separator yields "HHmmss".
            var time = self.ToTimeHMS("");
            // For 2020-09-21 10:05:30 this produces "2020-09-21-100530".
            return $"{date}-{time}";
        }

        public static string ToStringBrDate(this DateTime self)
        {
            return self.ToStringBrDate("-");
        }

        public static string ToStringBrDate(this DateTime self, string separador)
        {
            return self.ToString("dd" + separador + "MM" + separador + "yyyy");
        }

        public static string ToStringBrDate(this DateTime? self, string separador, string defaultIfNull = null)
        {
            // Get the BR as default when the null is defined and the instance is null.
            var result = defaultIfNull;
            // With no value, defaultIfNull is returned as is, which is null unless the caller
            // supplies one.
            if (self.HasValue)
            {
                result = self.Value.ToString("dd" + separador + "MM" + separador + "yyyy");
            }

            return result;
        }

        public static string ToStringLocal(this decimal self, string format)
        {
            var currentCulture = CultureInfo.CurrentCulture;
            // Uses the culture of the calling thread, so the same decimal can format differently
            // from one thread or host to another.
            return self.ToString(format, currentCulture);
        }

        public static string ToUniversalIso8601(this DateTime dateTime)
        {
            // ToUniversalTime treats Unspecified as local time. The "u" pattern gives "yyyy-MM-dd
            // HH:mm:ssZ", and replacing the space yields e.g. "2020-09-21T13:00:00Z".
            return dateTime.ToUniversalTime().ToString("u").Replace(" ", "T");
        }

        public static long ConverterParaNumero(this DateTime valor)
        {
            // Convert the date time instance into a string without spaces and then return the number.
            var stringSomenteNumero = SomenteNumeros(valor);

            // Return using the invariant convert method.
            return Convert.ToInt64(stringSomenteNumero);
        }

        /// <summary>
        /// Converts a date time into a number with included miliseconds.
        /// </summary>
        /// <param name="valor">The value.</param>
        /// <returns>A number result of the conversion of date time tham includes the miliseconds.</returns>
        public static long ConverterParaNumeroComMilisegundos(this DateTime valor)
        {
            // Generate a formatted string without spaces and then return a number.
            var stringSomenteNumero = valor.ToString("yyyyMMddHHmmssfff");

            // Return using the invariant convert method.
            return Convert.ToInt64(stringSomenteNumero);
        }

        /// <summary>
        /// Converts a datetime into a datetimeoffset.
        /// </summary>
        /// <param name="valor">A datetime configured for the local timezone of the machine.</param>
        /// <returns>A valiud datetimeoffset parsed from the datetime instance.</returns>
        public static DateTimeOffset ToDateTimeOffSet(this DateTime valor)
        {
            // The Kind is forced to Local, so the offset comes from the machine's zone rule for
            // that instant, whatever Kind the input carried.
            return (DateTimeOffset)DateTime.SpecifyKind(valor, DateTimeKind.Local);
        }

        /// <summary>
        /// Converts a datetime into a datetimeoffset with the passed string as timezone.
        /// </summary>
        /// <param name="valor">A datetime configured for the local timezone of the machine.</param>
        /// <param name="fusoHorario">A valid zone string as example -03:00 for brazil's zone.</param>
        /// <returns>A valiud datetimeoffset parsed from the datetime instance.</returns>
        public static DateTimeOffset ToDateTimeOffSet(this DateTime valor, string fusoHorario)
        {
            // Builds text such as "2020-09-21T10:00:00.000-03:00". Sub-millisecond ticks are
            // dropped, and Parse throws if fusoHorario is not a valid offset.
            return DateTimeOffset.Parse(valor.ToString("yyyy-MM-ddTHH:mm:ss.fff") + fusoHorario);
        }

        /// <summary>
        /// Converts two strings into a one nullable DateTime valir representation when is possible.
        /// </summary>
        /// <param name="data">A valid date string.</param>
        /// <param name="hora">A valid time string.</param>
        /// <returns>The date time result or null when the string are not valid to be converted.</returns>
        public static DateTime? ConvertToDateTimeFromParts(this string data, string hora)
        {
            DateTime? result = null;

            string parsedData;
            StringBuilder sbDataHora = new StringBuilder();

            try
            {
                // Confirm that the string for the time is not a valid value.
                if (string.IsNullOrWhiteSpace(hora))
                {
                    // Force to return the converted date from the data when the time is not defined.
                    return Helper.ToDateTimeOrNull(data);
                }

                // Processing for defining the date part of the string containing the time.
                if (data.Length > 10)
                {
                    // Keeps only the first ten characters, e.g. "21/09/2020 00:00:00" becomes
                    // "21/09/2020". A null data reaches this point only with a time present, and
                    // the resulting exception is caught below.
                    parsedData = data.Substring(0, 10);
                }
                else
                {
                    parsedData = data;
                }

                sbDataHora.Append(parsedData + " ");

                // Processs for defining the time of the datetime
                if (hora.Contains(":"))
                {
                    // A time that already contains ':' is used verbatim.
                    parsedData = hora;
                }
                else
                {
                    parsedData = "";
                    // Groups the digits in pairs joined by ':', e.g. "1030" gives "10:30" and
                    // "103000" gives "10:30:00". With an odd length such as "930", the last
                    // Substring runs past the end and the catch returns null.
                    for (int i = 0; i < hora.Length; i += 2)
                    {
                        if (hora.Length >= i + 1)
                        {
                            if (parsedData != "")
                            {
                                parsedData += ":";
                            }
                            parsedData += hora.Substring(i, 2);
                        }
                    }
                }

                sbDataHora.Append(parsedData);

                // Trim removes the trailing space left when the time part is empty.
                parsedData = sbDataHora.ToString().Trim();

                // Try to convert the string value into a valid valid datetime with cultural info.
                result = Helper.ToDateTimeOrNull(parsedData);
            }
            catch (Exception)
            {
                // Any failure while assembling the string yields null instead of propagating.
                result = null;
            }

            // Return the result instance.
            return result;
        }

        /// <summary>
        /// Generates a datetime structure instancing the current date time instance.
        /// </summary>
        /// <param name="self">The current date time instance.</param>
        /// <param name="hora">Defines the hours (hours from current datetime when omitted)</param>
        /// <param name="minuto">Defines the minutes (minutes from current datetime when omitted)</param>
        /// <param name="segundo">Defines the seconds (seconds from current datetime when omitted)</param>
        /// <param name="milisegundo">Defines the miliseconds (miliseconds from current datetime when omitted)</param>
        /// <returns>A new instance of an datetime structure for the defined date.</returns>
        public static DateTime FormatarDataHoraInicio(this DateTime self, int hora = 0, int minuto = 0, int segundo = 0, int milisegundo = 0)
        {
            // The time defaults to midnight, not to the input's time. The new DateTime has Kind
            // Unspecified, and out-of-range parts throw ArgumentOutOfRangeException.
            return new DateTime(self.Year, self.Month, self.Day, hora, minuto, segundo, milisegundo);
        }

        /// <summary>
        /// Generates a datetime structure instancing the current date time instance.
        /// </summary>
        /// <param name="self">The current date time instance.</param>
        /// <param name="hora">Defines the hours (hours from current datetime when omitted)</param>
        /// <param name="minuto">Defines the minutes (minutes from current datetime when omitted)</param>
        /// <param name="segundo">Defines the seconds (seconds from current datetime when omitted)</param>
        /// <param name="milisegundo">Defines the miliseconds (miliseconds from current datetime when omitted)</param>
        /// <returns>A new instance of an datetime structure for the defined date.</returns>
        public static DateTime FormatarDataHoraTermino(this DateTime self, int hora = 23, int minuto = 59, int segundo = 59, int milisegundo = 999)
        {
            // Ends at 23:59:59.999 and drops the last 9,999 ticks, unlike
            // RetornarUltimoMinutoDoDia, which reaches the final tick.
            return new DateTime(self.Year, self.Month, self.Day, hora, minuto, segundo, milisegundo);
        }

        /// <summary>
        /// Metodo que converte uma data para a primeira hora do dia.
        /// 21/09/2020 00:00:00,000
        /// </summary>
        public static DateTime RetornarPrimeiroMinutoDoDia(this DateTime valor)
        {
            // Because of the constructor, the result always has Kind Unspecified.
            return valor.FormatarDataHoraInicio(0, 0, 0, 0);
        }

        /// <summary>
        /// Metodo que converte uma data para a ultima hora do dia.
        /// 21/09/2020 23:59:59,999
        /// </summary>
        public static DateTime RetornarUltimoMinutoDoDia(this DateTime valor)
        {
            // Next midnight minus one tick gives 23:59:59.9999999 and keeps the input's Kind. A
            // date on DateTime.MaxValue's day throws because AddDays(1) overflows.
            return valor.Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// Retorna o último dia do mês da data
        /// </summary>
        public static DateTime RetornarUltimoDiaDoMes(this DateTime self)
        {
            // DaysInMonth handles leap years, e.g. February 2024 gives 29. The time of day resets
            // to midnight.
            var lastDayOfMonth = DateTime.DaysInMonth(self.Year, self.Month);
            return new DateTime(self.Year, self.Month, lastDayOfMonth);
        }

        /// <summary>
        /// Retorna parte de hora e minuto da data em questão.
        /// </summary>
        public static TimeSpan? GetTime(this DateTime? self)
        {
            if (!self.HasValue)
            {
                return null;
            }

            // Returns the full time of day, seconds and fractions included, not just hours and
            // minutes.
            return self.Value.TimeOfDay;
        }

        public static string GetWeekDayName(this DateTime self, string pattern = "dddd")
        {
            // With the default "dddd", the pt-BR full weekday name is returned, e.g.
            // "segunda-feira".
            return self.ToString(pattern, new CultureInfo("pt-BR"));
        }

        public static string GetWeekDayName(this DateTime? self)
        {
            // A null date falls back to DateTime.MinValue, which is a Monday, so null yields
            // "segunda-feira".
            return GetWeekDayName(self ?? DateTime.MinValue);
        }

        /// <summary>
        /// Converts a DateTime that is in Brazil's timezone to the machine's local timezone.
        /// </summary>
        /// <param name="self">The instance in context.</param>
        /// <returns>Current date time converted from Brasilia to local time.</returns>
        public static DateTime FromBrasiliaTimeToLocal(this DateTime self)
        {
            // Delegate the convertion for the local timezone configured in the machine.
            return self.FromBrasiliaTimeToLocal(TimeZoneInfo.Local);
        }

        /// <summary>
        /// Converts a DateTime that is in Brazil's timezone to the definned timezone.
        /// </summary>
        /// <param name="self">The instance in context.</param>
        /// <param name="fusoDestino">The destination timezone to convert the value.</param>
        /// <returns>Current date time converted from Brasilia to local time.</returns>
        public static DateTime FromBrasiliaTimeToLocal(this DateTime self, TimeZoneInfo fusoDestino)
        {
            // Convert the instance to utc and then switch to local time.
            var dataConvertida = TimeZoneInfo.ConvertTimeFromUtc(new DateTimeOffset(DateTime.SpecifyKind(self, DateTimeKind.Unspecified), OffsetBrasilia).UtcDateTime, fusoDestino);

            // It's unspecified because just don't matter if it's local or utc (that way, not an specific kind of time).
            return DateTime.SpecifyKind(dataConvertida, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Converts a DateTime in the local timezone to the timezone of Brazil.
        /// </summary>
        /// <param name="self">The instance in context.</param>
        /// <returns>Current date time converted to Brasilia time.</returns>
        public static DateTime FromLocalToBrasiliaTime(this DateTime self)
        {
            // Delegate the convertion for the local timezone configured in the machine.
            return self.FromLocalToBrasiliaTime(TimeZoneInfo.Local);
        }

        /// <summary>
        /// Converts a DateTime in the local timezone to the timezone of Brazil.
        /// </summary>
        /// <param name="self">The instance in context.</param>
        /// <param name="fusoOrigem">The timezone origin point in the current instance.</param>
        /// <returns>Current date time converted to Brasilia time.</returns>
        public static DateTime FromLocalToBrasiliaTime(this DateTime self, TimeZoneInfo fusoOrigem)
        {
            // Convert the instance to utc and then switch to Brasilia time.
            var dataConvertidaUtc = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(self, DateTimeKind.Unspecified), fusoOrigem);
            // ConvertTimeToUtc returns a Utc DateTime, so this DateTimeOffset starts at offset
            // zero and ToOffset shifts it, e.g. 13:00 UTC becomes 10:00 at -3.
            var dataConvertida = new DateTimeOffset(dataConvertidaUtc).ToOffset(OffsetBrasilia);

            // DateTimeOffset.DateTime returns the wall-clock time with Kind Unspecified.
            return dataConvertida.DateTime;
        }

        /// <summary>
        /// Converts a date to the local timezone.
        /// </summary>
        /// <param name="self">The context date instance.</param>
        /// <returns>The equivalent date from the utc time to local machine date.</returns>
        public static DateTime FromUtcToLocal(this DateTime self)
        {
            // Forcing Utc makes ToLocalTime always convert, even when the input was already marked
            // Local.
            return DateTime.SpecifyKind(self, DateTimeKind.Utc).ToLocalTime();
        }

        /// <summary>
        /// Returns the datetime based in a timezone of fuse.
        /// </summary>
        public static DateTime FromBrasiliaTimeTo(this DateTime self, string uf, string cidade = null)
        {
            // The helper is created on first use and then shared by every later call.
            if (fusoHelper == null)
            {
                fusoHelper = new FusoHorarioHelper();
            }

            // The value is used below as a whole number of hours.
            var fuso = fusoHelper.ObterFusoEmHoras(self, uf, cidade);

            // The input is read as UTC-3 whatever its Kind; this repeats the OffsetBrasilia value.
            var result = new DateTimeOffset(DateTime.SpecifyKind(self, DateTimeKind.Unspecified), new TimeSpan(-3, 0, 0));

            // For example, 10:00 at -3 with a helper result of -4 becomes 09:00.
            result = result.ToOffset(new TimeSpan(fuso, 0, 0));

            // The shifted wall-clock time is returned with Kind Unspecified.
            return result.DateTime;
        }

        /// <summary>
        /// Retorna o período total do inicio de uma data em relação a data atual.
        /// </summary>
        public static TimeSpan CalcularDiferenca(this DateTime self)
        {
            // DateTime subtraction ignores Kind. Past dates give a positive span and future dates
            // a negative one.
            return DateTime.Now - self;
        }
    }

    /// <summary>
    /// Standard .NET format specifiers: the output follows the culture passed to ToString, and the
    /// examples match a day/month culture.
    /// </summary>
    public static class DateTimeFormatOptions
    {
        /// <summary>
        /// Retorna data e hora.
        /// 
        /// ex: 21/09/2020 10:00
        /// </summary>
        public static string FormatYYYYMMDDHHMM
        {
            // "g" gives the culture's short date followed by its short time.
            get { return "g"; }
        }

        /// <summary>
        /// Retorna data e hora.
        /// 
        /// ex: 21/09/2020 10:00:00
        /// </summary>
        public static string FormatYYYYMMDDHHMMSS
        {
            get { return "G"; }
        }

        /// <summary>
        /// Retorna data e hora.
        /// 
        /// ex: 2020-09-21T10:00:00.0000
        /// </summary>
        public static string FormatYYYYMMDDHHMMSSMM
        {
            // "o" is the round-trip pattern. It always writes seven fractional digits, and adds
            // "Z" or an offset for Utc or Local values.
            get { return "o"; }
        }

        /// <summary>
        /// Retorna apenas horas e minutos.
        /// 
        /// ex: 10:00
        /// </summary>
        public static string FormatHHMM
        {
            // "t" gives the culture's short time pattern.
            get { return "t"; }
        }
        /// <summary>
        /// Retorna apenas horas, minutos e segundos.
        /// 
        /// ex: 10:00:00
        /// </summary>
        public static string FormatHHMMSS
        {
            // "T" gives the culture's long time pattern.
            get { return "T"; }
        }
    }
}
