using System;
using Consumer.Resources;

namespace Consumer.Db.Firebird.Exceptions
{
    /// <summary>
    /// Detecta a falha do protocolo de rede do Firebird ao interpretar o pacote de
    /// resposta do servidor. Percorre toda a cadeia InnerException procurando o tipo
    /// da exceção junto com a origem no namespace do protocolo
    /// (FirebirdSql.Data.Client.Managed).
    /// </summary>
    public static class FbProtocoloDessincronizado
    {
        private const string NamespaceProtocolo = "FirebirdSql.Data.Client.Managed";

        private const string ParametroOperacao = "operation";

        /// <summary>
        /// Indica se alguma exceção da cadeia (topo ou InnerException) é a assinatura
        /// do protocolo dessincronizado.
        /// </summary>
        public static bool Identificar(Exception ex)
        {
            return Localizar(ex) != null;
        }

        /// <summary>
        /// Procura, percorrendo a cadeia InnerException, a exceção que caracteriza o
        /// protocolo dessincronizado. Retorna null se não encontrar.
        /// </summary>
        public static Exception Localizar(Exception ex)
        {
            for (Exception atual = ex; atual != null; atual = atual.InnerException)
            {
                if (EhAssinatura(atual))
                {
                    return atual;
                }
            }

            return null;
        }

        /// <summary>
        /// Requires both a protocol origin and one of the listed exception types, so ordinary cast
        /// or range errors elsewhere are not misread.
        /// </summary>
        private static bool EhAssinatura(Exception ex)
        {
            if (!LancadaPeloProtocolo(ex))
            {
                return false;
            }

            if (ex is InvalidCastException || ex is IndexOutOfRangeException)
            {
                return true;
            }

            // An out-of-range argument counts only when the parameter is named "operation".
            if (ex is ArgumentOutOfRangeException arg && arg.ParamName == ParametroOperacao)
            {
                return true;
            }

            return false;
        }

        private static bool LancadaPeloProtocolo(Exception ex)
        {
            // TargetSite can be null, for example on an exception that was never thrown, so the
            // stack trace is checked as a fallback.
            string origem = ex.TargetSite?.DeclaringType?.FullName;
            if (origem != null && origem.StartsWith(NamespaceProtocolo, StringComparison.Ordinal))
            {
                return true;
            }

            // The trailing dot keeps names that merely start with the namespace text from
            // matching.
            return ex.StackTrace?.Contains(NamespaceProtocolo + ".") ?? false;
        }
    }
}
