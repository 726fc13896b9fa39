using System;
using System.Linq;
using System.Linq.Expressions;

namespace CALVONO.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>The first <paramref name="tamanho"/> characters of the text (all of it when shorter); null stays null.</summary>
        public static string LadoEsquerdo(this string self, int tamanho)
        {
            if (self == null || self.Length <= tamanho)
                return self;
            return self.Substring(0, tamanho);
        }

        /// <summary>Pads the text on the left with zeros up to <paramref name="tamanho"/> characters.</summary>
        public static string PreencherComZerosEsquerda(this string self, short tamanho)
        {
            return (self ?? string.Empty).PadLeft(tamanho, '0');
        }

        /// <summary>Only the digits of a search term ("(11) 9999-0000" gives "1199990000"); null gives "".</summary>
        public static string ExtrairNumerosStringPesquisa(this string termo)
        {
            return termo == null ? string.Empty : new string(termo.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Getter of the property named by the text (a dotted path such as "CLIENTE.NOME" walks
        /// nested properties), for sorting objects by a column name.
        /// </summary>
        public static Func<T, object> GetPropertyFunc<T>(this string propertyName)
        {
            var parametro = Expression.Parameter(typeof(T), "x");
            Expression corpo = parametro;
            foreach (var parte in propertyName.Split('.'))
                corpo = Expression.PropertyOrField(corpo, parte);
            return Expression.Lambda<Func<T, object>>(Expression.Convert(corpo, typeof(object)), parametro).Compile();
        }
    }
}
