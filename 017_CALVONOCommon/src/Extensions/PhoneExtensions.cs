/*
 * Validates and formats Brazilian phone numbers, leaving formatting and digit extraction to
 * Helper.
 */
using System.Text.RegularExpressions;

namespace CALVONO.Common.Extensions
{
    public static class PhoneExtensions
    {
        public static bool ValidarCelular(this string phone)
        {
           bool isMatchPhone = false;
            if (string.IsNullOrEmpty(phone))
            {
                return isMatchPhone;
            }
            // Needs a two-digit area code without zero, optionally in parentheses, a required
            // space, then nine digits starting with 9 and an optional dash: "(11) 91234-5678" or
            // "11 912345678".
            isMatchPhone = Regex.IsMatch(phone, @"^\(?[1-9]{2}\)? 9[0-9]{4}\-?[0-9]{4}$");
            return isMatchPhone;
        }

        public static string FormatarTelefone(this string phone) => Helper.FormatarTelefone(phone);

        /// <summary>True when the phone holds a national number with area code (10 or 11 digits).</summary>
        public static bool TelefoneValido(this string phone) => Helper.NumerosTelefoneNacional(phone).Length is 10 or 11;
    }
}
