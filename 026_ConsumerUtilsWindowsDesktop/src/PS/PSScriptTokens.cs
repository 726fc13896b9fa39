using Consumer.Common;
using System;
using System.Text.RegularExpressions;

namespace Consumer.Utils.WindowsDesktop.PS
{
    /// <summary>
    /// Resolve os tokens de credencial de compartilhamento que os scripts PowerShell embutidos
    /// como recursos carregam, substituindo-os pelos valores definidos no <see cref="Constantes"/>
    /// de execução.
    /// </summary>
    public static class PSScriptTokens
    {
        public const string TokenUsuarioCompartilhamento = "{{USUARIO_COMPARTILHAMENTO}}";
        public const string TokenSenhaCompartilhamento = "{{SENHA_COMPARTILHAMENTO}}";

        /// <summary>
        /// Any leftover {{UPPER_CASE}} token, including names other than the two handled here,
        /// makes Resolve throw.
        /// </summary>
        private const string PadraoTokenNaoResolvido = @"\{\{[A-Z_]+\}\}";

        /// <summary>
        /// Substitui os tokens do script pelos valores de credencial da execução. Falha cedo quando
        /// algum token segue não resolvido, evitando que o script seja executado com credencial
        /// vázia no usuário de compartilhamento.
        /// </summary>
        public static string Resolve(string conteudoScript)
        {
            // Null or empty content is returned as is, without any token check.
            if (string.IsNullOrEmpty(conteudoScript))
            {
                return conteudoScript;
            }

            var resolvido = conteudoScript
                .Replace(TokenUsuarioCompartilhamento, EscaparParaAspaSimples(Constantes.UsuarioCompartilhamento))
                .Replace(TokenSenhaCompartilhamento, EscaparParaAspaSimples(Constantes.SenhaCompartilhamento));

            var tokenRemanescente = Regex.Match(resolvido, PadraoTokenNaoResolvido);
            if (tokenRemanescente.Success)
            {
                throw new InvalidOperationException($"Token não resolvido no script PowerShell: {tokenRemanescente.Value}.");
            }

            return resolvido;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a single-quoted PowerShell string,
        /// e.g. a'b becomes a''b; null becomes an empty string.
        /// </summary>
        private static string EscaparParaAspaSimples(string valor)
        {
            return valor?.Replace("'", "''") ?? string.Empty;
        }
    }
}
