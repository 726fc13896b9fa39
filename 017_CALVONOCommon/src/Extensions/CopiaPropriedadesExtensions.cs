using System;
using System.Linq;
using System.Reflection;

namespace CALVONO.Common.Extensions
{
    public static class CopiaPropriedadesExtensions
    {
        /// <summary>
        /// Copies each public property of the source onto the destination property of the same name,
        /// ignoring case (model Codigo fills entity CODIGO), by the same conversion rules as MapObject:
        /// values are carried over when the types fit, also between T and T?, enums and numeric types;
        /// properties that do not fit are left as they are. A null source or destination does nothing.
        /// </summary>
        public static void CopyPropertiesTo(this object source, object dest)
        {
            if (source == null || dest == null)
                return;

            var origens = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            foreach (var alvo in dest.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!alvo.CanWrite || alvo.GetIndexParameters().Length > 0 || !origens.TryGetValue(alvo.Name, out var origem))
                    continue;

                if (Converter(origem.GetValue(source), alvo.PropertyType, out var valor))
                    alvo.SetValue(dest, valor);
            }
        }

        private static bool Converter(object valor, Type destino, out object resultado)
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
                        resultado = Enum.Parse(tipoBase, s, true);
                    else if (valor.GetType().IsPrimitive || valor.GetType().IsEnum)
                        resultado = Enum.ToObject(tipoBase, Convert.ToInt64(valor));
                    else
                        return false;
                    return true;
                }

                if (valor is IConvertible && typeof(IConvertible).IsAssignableFrom(tipoBase) && tipoBase != typeof(string) && !(valor is string))
                {
                    resultado = Convert.ChangeType(valor, tipoBase);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
