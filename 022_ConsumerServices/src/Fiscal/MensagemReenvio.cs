/*
 * Decides whether a note's situation code blocks a resend and builds the three-paragraph text
 * shown when it does. ImpedeReenvio checks the code against a fixed list. MontarBloqueio picks a
 * reason, consequence and instruction for the same codes, and falls back to generic wording for
 * any other value.
 */
using System;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Regras e textos das mensagens do diálogo de reenvio da nota.
    /// </summary>
    public static class MensagemReenvio
    {
        /// <summary>
        /// Keep this list in step with the cases of MontarBloqueio, since a code added here without
        /// a matching case gets the default text.
        /// </summary>
        private static readonly short[] SituacoesQueImpedem = { 1, 2, 3, 7777, 1000 };

        public static bool ImpedeReenvio(short? situacao)
        {
            // Null never blocks. For example, 7777 returns true while 4 returns false.
            return situacao != null && Array.Exists(SituacoesQueImpedem, s => s == situacao);
        }

        /// <summary>
        /// Texto do diálogo informativo exibido quando o reenvio é bloqueado.
        /// </summary>
        public static string MontarBloqueio(short? situacao, int serie, int numero)
        {
            string motivo;
            string consequencia;
            string instrucao;
            // A null situacao or any unlisted code goes to the default branch.
            switch (situacao)
            {
                case 1:
                    motivo = "AUTORIZADA";
                    consequencia = "geraria rejeição por duplicidade";
                    instrucao = "Se a nota não serve, cancele-a antes de emitir outra.";
                    break;
                case 2:
                    motivo = "CANCELADA";
                    consequencia = "geraria rejeição por duplicidade";
                    instrucao = "Para faturar o pedido, emita uma nota nova, com numeração nova.";
                    break;
                case 3:
                    motivo = "DENEGADA";
                    consequencia = "geraria rejeição por duplicidade";
                    instrucao = "Nota denegada não pode ser cancelada. Regularize a situação do destinatário e emita uma nota nova, com numeração nova.";
                    break;
                case 7777:
                    motivo = "com a numeração INUTILIZADA";
                    consequencia = "seria rejeitado pela SEFAZ";
                    instrucao = "Para faturar o pedido, emita uma nota nova, com numeração nova.";
                    break;
                case 1000:
                    motivo = "com EVENTO REGISTRADO";
                    consequencia = "seria rejeitado pela SEFAZ";
                    instrucao = "Para faturar o pedido, emita uma nota nova, com numeração nova.";
                    break;
                default:
                    motivo = "com a numeração já encerrada";
                    consequencia = "seria rejeitado pela SEFAZ";
                    instrucao = "Para faturar o pedido, emita uma nota nova, com numeração nova.";
                    break;
            }

            // Paragraphs are separated by a blank line. For situation 2, series 1 and number 345,
            // the text opens "A nota fiscal série 1 nº 345 está CANCELADA na SEFAZ". It then says
            // the resend was cancelled because it would be rejected as a duplicate, and ends with
            // the instruction.
            string QuebraLinha = Environment.NewLine + Environment.NewLine;
            var mensagem = new System.Text.StringBuilder();
            mensagem.Append(string.Format("A nota fiscal série {0} nº {1} está {2} na SEFAZ, e a situação ",
                                          serie, numero, motivo))
                    .Append("dela acabou de ser corrigida no sistema.")
                    .Append(QuebraLinha);
            mensagem.Append("O reenvio foi cancelado: reenviar a mesma numeração " + consequencia + ".")
                    .Append(QuebraLinha);
            mensagem.Append(instrucao);
            return mensagem.ToString();
        }
    }
}
