using System;
using System.ComponentModel;
using System.Reflection;

namespace CALVONO.Common
{
    public static class EnumHelper
    {
        /// <summary>Text of the member's [Description]; the member name when it has none.</summary>
        public static string GetDescription(this Enum valor)
        {
            if (valor == null)
                return null;

            var nome = valor.ToString();
            var campo = valor.GetType().GetField(nome);
            var atributo = campo?.GetCustomAttribute<DescriptionAttribute>(false);
            return atributo?.Description ?? nome;
        }

        /// <summary>Same as above, called with the enum type named.</summary>
        public static string GetDescription<T>(this T valor) where T : struct, Enum
        {
            return ((Enum)(object)valor).GetDescription();
        }
    }
}
