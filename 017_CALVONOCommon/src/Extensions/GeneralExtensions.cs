using System;
using System.Linq;
using System.Reflection;

namespace CALVONO.Common.Extensions
{
    public static class GeneralExtensions
    {
        /// <summary>The value's text; null and DBNull give "".</summary>
        public static string ToStringOrEmptyString(this object self)
        {
            return Helper.ToStringOrEmptyString(self);
        }

        /// <summary>
        /// New <typeparamref name="TDest"/> with each public property copied from the source property
        /// of the same name, ignoring case (so entity CODIGO fills model Codigo). Values are carried
        /// over when the types fit, also between T and T? and between numeric types; other
        /// properties are left at their defaults. A null source gives null.
        /// </summary>
        public static TDest MapObject<TDest>(this object source) where TDest : new()
        {
            if (source == null)
                return default(TDest);

            var dest = new TDest();
            var origens = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            foreach (var alvo in typeof(TDest).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!alvo.CanWrite || alvo.GetIndexParameters().Length > 0 || !origens.TryGetValue(alvo.Name, out var origem))
                    continue;

                if (TryConverter(origem.GetValue(source), alvo.PropertyType, out var valor))
                    alvo.SetValue(dest, valor);
            }

            return dest;
        }

        private static bool TryConverter(object valor, Type destino, out object resultado)
        {
            resultado = null;
            var tipoBase = Nullable.GetUnderlyingType(destino) ?? destino;

            if (valor == null)
                return !destino.IsValueType || Nullable.GetUnderlyingType(destino) != null;

            if (destino.IsInstanceOfType(valor))
            {
                resultado = valor;
                return true;
            }

            try
            {
                if (tipoBase.IsEnum)
                {
                    if (valor is string s)
                    {
                        resultado = Enum.Parse(tipoBase, s, true);
                        return true;
                    }
                    if (valor.GetType().IsPrimitive || valor.GetType().IsEnum)
                    {
                        resultado = Enum.ToObject(tipoBase, Convert.ToInt64(valor));
                        return true;
                    }
                    return false;
                }

                if (valor is IConvertible && typeof(IConvertible).IsAssignableFrom(tipoBase) && tipoBase != typeof(string) && !(valor is string))
                {
                    resultado = Convert.ChangeType(valor, tipoBase);
                    return true;
                }
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
            }

            return false;
        }
    }
}
