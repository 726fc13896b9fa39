/*
 * Reflection helpers over the public properties of the static type T. They keep only readable
 * properties of simple types that have no NotMapped attribute. Gerar takes a snapshot of every
 * kept value, keyed by property name. Comparar returns only the kept properties whose values
 * differ, each with its current value. ClonarPropriedadesSimples copies the kept values into a new
 * instance. All three share the EhTipoSimples and EhNotMapped filters, so a property skipped by
 * one is skipped by all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;

namespace CALVONO.Common
{
    public static class DetectorAlteracao
    {
        public static Dictionary<string, object> Gerar<T>(T objetoAtual)
        {
            Dictionary<string, object> retorno = new Dictionary<string, object>();

            // A null object gives an empty dictionary instead of an exception.
            if (objetoAtual == null)
            {
                return retorno;
            }

            // Properties come from typeof(T), not from the runtime type. An object passed as its
            // base type therefore exposes only the base type's properties.
            PropertyInfo[] propriedades = typeof(T).GetProperties();

            foreach (PropertyInfo propriedade in propriedades)
            {
                if (!propriedade.CanRead || !EhTipoSimples(propriedade.PropertyType))
                {
                    continue;
                }

                if (EhNotMapped(propriedade))
                {
                    continue;
                }

                object valorAtual = propriedade.GetValue(objetoAtual, null);

                retorno[propriedade.Name] = valorAtual;
            }

            return retorno;
        }

        public static Dictionary<string, object> Comparar<T>(T objetoAnterior, T objetoAtual)
        {
            Dictionary<string, object> retorno = new Dictionary<string, object>();

            // If either side is null, the result is an empty dictionary, the same as "no changes".
            if (objetoAnterior == null || objetoAtual == null)
            {
                return retorno;
            }

            PropertyInfo[] propriedades = typeof(T).GetProperties();

            foreach (PropertyInfo propriedade in propriedades)
            {
                if (!propriedade.CanRead || !EhTipoSimples(propriedade.PropertyType))
                {
                    continue;
                }

                if (EhNotMapped(propriedade))
                {
                    continue;
                }

                object valorAnterior = propriedade.GetValue(objetoAnterior, null);
                object valorAtual = propriedade.GetValue(objetoAtual, null);

                // Boxed values are compared with Equals. Two nulls count as equal, and a null
                // against a value counts as a change. For example, Preco going from 10 to 12
                // yields {"Preco": 12}.
                if (!object.Equals(valorAnterior, valorAtual))
                {
                    retorno[propriedade.Name] = valorAtual;
                }
            }

            return retorno;
        }

        /// <summary>
        /// Only settable simple properties are copied. Collections and references keep whatever the
        /// parameterless constructor gives them, so the clone is shallow and partial.
        /// </summary>
        public static T ClonarPropriedadesSimples<T>(this T objeto) where T : new()
        {
            T clone = new T();

            PropertyInfo[] propriedades = typeof(T).GetProperties();

            foreach (PropertyInfo propriedade in propriedades)
            {
                if (!propriedade.CanRead || !propriedade.CanWrite || !EhTipoSimples(propriedade.PropertyType))
                {
                    continue;
                }

                if (EhNotMapped(propriedade))
                {
                    continue;
                }

                propriedade.SetValue(clone, propriedade.GetValue(objeto, null), null);
            }

            return clone;
        }

        private static bool EhNotMapped(PropertyInfo propriedade)
        {
            // Passing true also finds the attribute when it is declared on an overridden base
            // property.
            return propriedade.IsDefined(typeof(NotMappedAttribute), true);
        }

        private static bool EhTipoSimples(Type tipo)
        {
            // Unwraps nullable types, so int? is judged as int and DateTime? as DateTime.
            Type tipoBase = Nullable.GetUnderlyingType(tipo) ?? tipo;

            return tipoBase.IsPrimitive ||
                   tipoBase.IsEnum ||
                   tipoBase == typeof(string) ||
                   tipoBase == typeof(decimal) ||
                   tipoBase == typeof(DateTime) ||
                   tipoBase == typeof(Guid);
        }
    }
}
