/*
 * Extension methods that turn exceptions into multi-line text for logs. The FbException overload
 * writes the top-level fields and then one line per server error, and FbExceptionHandler stores
 * that text in FbExceptionContent.ExceptionContent.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Text;
using CALVONO.Common.Extensions;

namespace Consumer.Db.Firebird.Exceptions
{
    public static class FbExceptionExtension
    {
        /// <summary>
        /// Looks only at the exception returned by GetInnerMostException, and returns an empty
        /// string if that is not an FbException. Each error becomes its class, line number, message
        /// and number separated by single spaces. The "---" marker is appended directly after the
        /// number, before the line break.
        /// </summary>
        public static string ObterDetalhesExcecaoInterna(this Exception self)
        {
            var strBuilder = new StringBuilder();

            var ex = self.GetInnerMostException();
            if (ex is FbException fbEx)
            {
                strBuilder.AppendLine("-- FbException --");
                foreach (FbError fbErr in fbEx.Errors)
                {
                    strBuilder.Append(fbErr.Class);
                    strBuilder.Append(" ");
                    strBuilder.Append(fbErr.LineNumber);
                    strBuilder.Append(" ");
                    strBuilder.Append(fbErr.Message);
                    strBuilder.Append(" ");
                    strBuilder.Append(fbErr.Number);
                    strBuilder.AppendLine("---");
                }
            }

            return strBuilder.ToString();
        }

        public static string GetExceptionContent(this FbException ex)
        {
            string ret;
            StringBuilder sb = new StringBuilder();

            string lineErrorCode = $"ErrorCode: {ex.ErrorCode}";
            string lineSqlState = $"SqlState: {ex.SQLSTATE}";
            string lineHResult = $"HResult: {ex.HResult}";
            string lineMessage = $"Message: {ex.Message}";

            sb.AppendLine(lineErrorCode);
            sb.AppendLine(lineSqlState);
            sb.AppendLine(lineHResult);
            sb.AppendLine(lineMessage);

            // The four header lines and this label are written even when Errors is empty, so the
            // result always has at least five lines.
            sb.AppendLine("Errors:");

            foreach (FbError fbErr in ex.Errors)
            {
                ret = $"Class: {fbErr.Class}, LineNumber: {fbErr.LineNumber}, Message: {fbErr.Message}, Number: {fbErr.Number}";
                sb.AppendLine(ret);
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Only the message is captured, as a single "Message: " line, because an
        /// InvalidOperationException carries no server error list.
        /// </summary>
        public static string GetExceptionContent(this InvalidOperationException ex)
        {
            string ret;
            StringBuilder sb = new StringBuilder();

            ret = $"Message: {ex.Message}";
            sb.AppendLine(ret);
            
            return sb.ToString();
        }
    }
}
