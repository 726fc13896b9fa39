/*
 * Membership tests and zero-padding for Int16 and Int32 values; padding forwards the decimal text
 * to StringExtensions.PreencherComZerosEsquerda with the requested width.
 */
using System;

namespace CALVONO.Common.Extensions
{
    public static class Int16Extensions
    {
        /// <summary>
        /// Returns true at the first equal element; an empty list gives false and an explicit null
        /// array throws.
        /// </summary>
        public static bool In(this Int16 self, params Int16[] list)
        {
            bool ret = false;
            for (int i = 0; i < list.Length; i++)
            {
                if (self.Equals(list[i]))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        public static string PreencherComZerosEsquerda(this Int16 self, Int16 tamanho)
        {
            // A negative number keeps its minus sign in the text handed to the padding helper.
            return StringExtensions.PreencherComZerosEsquerda(self.ToString(), tamanho);
        }
    }
    public static class Int32Extensions
    {
        /// <summary>
        /// Same linear search as the Int16 version, e.g. 3.In(1, 2, 3) is true.
        /// </summary>
        public static bool In(this Int32 self, params Int32[] list)
        {
            bool ret = false;
            for (int i = 0; i < list.Length; i++)
            {
                if (self.Equals(list[i]))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        public static string PreencherComZerosEsquerda(this Int32 self, Int16 tamanho)
        {
            return StringExtensions.PreencherComZerosEsquerda(self.ToString(), tamanho);
        }
    }
}
