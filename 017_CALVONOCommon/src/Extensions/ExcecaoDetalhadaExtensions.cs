using System;
using System.Text;

namespace CALVONO.Common.Extensions
{
    public static class ExcecaoDetalhadaExtensions
    {
        /// <summary>
        /// Type and message of the exception and of each inner exception, one per line, outermost
        /// first; null gives null.
        /// </summary>
        public static string RetornaExcecaoDetalhada(this Exception self)
        {
            if (self == null)
                return null;

            var sb = new StringBuilder();
            for (var ex = self; ex != null; ex = ex.InnerException)
            {
                if (sb.Length > 0)
                    sb.AppendLine();
                sb.Append(ex.GetType().Name).Append(": ").Append(ex.Message);
            }

            return sb.ToString();
        }
    }
}
