using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CALVONO.Common
{
    /// <summary>
    /// Base of the "enum classes" such as <see cref="ParametrosEnum"/>: each public static field of the
    /// derived class is one member, carrying the stored key, its description, the default as text, the
    /// type that text is read as and its display group.
    /// </summary>
    public abstract class Enumeration
    {
        protected Enumeration(string parametro, string descricao, string valorDefault, Type tipo, string grupo)
        {
            Parametro = parametro;
            Descricao = descricao;
            ValorDefault = valorDefault;
            Tipo = tipo;
            Grupo = grupo;
        }

        public string Parametro { get; }

        public string Descricao { get; }

        public string ValorDefault { get; }

        public Type Tipo { get; }

        public string Grupo { get; }

        /// <summary>
        /// Every member declared as a public static field of <typeparamref name="T"/>, in declaration order.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : Enumeration
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(f => typeof(T).IsAssignableFrom(f.FieldType))
                .Select(f => (T)f.GetValue(null))
                .Where(v => v != null);
        }

        public override string ToString()
        {
            return Parametro;
        }
    }
}
