/*
 * Converts strings into decimals, dates and other types, returning null or default instead of
 * throwing for most bad input. Decimal parsing works on the raw text: a missing separator is
 * inserted to imply a fixed number of decimal places, and extra decimals are cut off rather than
 * rounded. Dates come from a compact digit string of year, month, day, hour, minute and second,
 * rebuilt with separators and passed to Helper.ToDateTimeOrNull.
 */
using System;
using System.Globalization;
using System.Text;

namespace CALVONO.Common.Extensions
{
    public static class ConvertExtensions
    {
        public static decimal? ToDecimalOrNullFrom(this string self, CultureInfo ci, string decimalSeparator = ".", int decimalPlaces = 2, bool insertDecimalSeparatorIfNotExists = true)
        {
            decimal? result = null;

            if (Helper.IsNull(self))
            {
                return result;
            }

            string tempVal = self;
            int indexOfDecimalSeparator = -1;
            int lastPosition = 0; ;

            try
            {
                // Text without the separator is read as implied decimals: "12345" with two places
                // becomes "123.45".
                if (!tempVal.Contains(decimalSeparator))
                {
                    indexOfDecimalSeparator = tempVal.Length - decimalPlaces;

                    // Text shorter than the decimal places gets the separator at the front: "5"
                    // with two places becomes ".5", which parses as 0.5.
                    if (indexOfDecimalSeparator < 0)
                    {
                        indexOfDecimalSeparator = 0;
                    }

                    tempVal = tempVal.Insert(indexOfDecimalSeparator, decimalSeparator);
                }

                indexOfDecimalSeparator = tempVal.IndexOf(decimalSeparator);
                // Keeps at most decimalPlaces digits after the separator by cutting: "1.239" with
                // two places gives lastPosition 4 and "1.23", not 1.24.
                lastPosition = indexOfDecimalSeparator + decimalPlaces + 1;

                if (tempVal.Length > lastPosition)
                {
                    tempVal = tempVal.Substring(0, lastPosition);
                }

                // Any failure, including a null culture or non-numeric text, lands in the catch
                // and yields null.
                result = Convert.ToDecimal(tempVal, ci.NumberFormat);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        public static decimal? ToDecimalOrNullFromEnUs(this string self, int decimalPlaces = 2, bool insertDecimalSeparatorIfNotExists = true)
        {
            CultureInfo ci = new CultureInfo("en-US");
            return self.ToDecimalOrNullFrom(ci, ".", decimalPlaces, insertDecimalSeparatorIfNotExists);
        }

        public static DateTime? ToDateTimeFromYMDHMS(this string self)
        {
            DateTime? dataHora = null;
            string strTemp;
            var dateStr = new StringBuilder();

            // A null string passes this check, because the lifted comparison is false, and then
            // fails in Substring, which the catch turns into null; only the first 14 characters
            // are read.
            if(self?.Length < 14)
            {
                return dataHora;
            }

            try
            {
                // Digits in yyyyMMddHHmmss order are rebuilt as yyyy-MM-dd HH:mm:ss.
                strTemp = self.Substring(0, 4) + "-";
                dateStr.Append(strTemp);
                strTemp = self.Substring(4, 2) + "-";
                dateStr.Append(strTemp);
                strTemp = self.Substring(6, 2) + " ";
                dateStr.Append(strTemp);
                strTemp = self.Substring(8, 2) + ":";
                dateStr.Append(strTemp);
                strTemp = self.Substring(10, 2) + ":";
                dateStr.Append(strTemp);
                strTemp = self.Substring(12, 2);
                dateStr.Append(strTemp);
                strTemp = dateStr.ToString();

                dataHora = Helper.ToDateTimeOrNull(strTemp);
            }
            catch (Exception)
            {
                dataHora = null;
            }

            return dataHora;
        }

        public static T ChangeType<T>(this string self)
        {
            if(self == null)
            {
                return default;
            }
            // Conversion uses the current culture, and text that does not convert throws instead
            // of giving default.
            return (T)Convert.ChangeType(self, typeof(T));
        }
    }
}
