using System;
using System.Text;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Monta a mensagem de resultado quando a nota está autorizada na SEFAZ,
    /// mas ficou pendência no registro do XML.
    /// </summary>
    public static class MensagemPendenciaXml
    {
        /// <summary>
        /// The situation text is optional. The warning line is always written, and a null avisoXml
        /// yields "ATENÇÃO: " followed by nothing. Sections are separated by a blank line.
        /// </summary>
        public static string Montar(string mensagemSituacao, string avisoXml)
        {
            string QuebraLinha = Environment.NewLine + Environment.NewLine;
            var sb = new StringBuilder();

            if (!string.IsNullOrEmpty(mensagemSituacao))
            {
                sb.Append(mensagemSituacao.TrimEnd()).Append(QuebraLinha);
            }

            sb.Append("ATENÇÃO: ").Append((avisoXml ?? "").Trim()).Append(QuebraLinha);
            sb.Append("A nota está autorizada na SEFAZ e a pendência do XML ficou registrada no ")
              .Append("histórico da nota.");

            return sb.ToString();
        }
    }
}
