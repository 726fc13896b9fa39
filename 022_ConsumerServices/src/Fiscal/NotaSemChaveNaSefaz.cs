using System;
using System.Linq;
using CYSAREX.Componente.Fiscal;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Decisão e mensagens da consulta de uma nota que ficou sem chave de acesso.
    /// </summary>
    public static class NotaSemChaveNaSefaz
    {
        /// <summary>
        /// Quanto tempo deve ter passado desde a emissão gravada para confirmar que a nota
        /// nunca foi transmitida.
        /// </summary>
        public const int MinutosMinimosDesdeEmissao = 10;

        /// <summary>
        /// Diz se a consulta autoriza alterar a situação para nota não transmitida.
        /// </summary>
        /// <param name="localizacao">Resultado da tentativa de localizar a nota.</param>
        /// <param name="dataEmissao">Data de emissão gravada na nota.</param>
        /// <param name="agora">Hora atual da estação.</param>
        public static bool PodeConsiderarNaoTransmitida(
            ResultadoLocalizacaoChave localizacao,
            DateTime? dataEmissao,
            DateTime agora)
        {
            // Requires both a "not found" result and an issue time at least 10 minutes old; a
            // missing issue date never allows the change, and neither does a time exactly at the
            // boundary failing it.
            return localizacao != null
                && localizacao.Situacao == SituacoesLocalizacaoChave.NaoEncontrada
                && dataEmissao.HasValue
                && dataEmissao.Value <= agora.AddMinutes(-MinutosMinimosDesdeEmissao);
        }

        /// <summary>
        /// Monta o aviso de uma consulta que não confirmou a nota e não alterou a situação.
        /// </summary>
        /// <param name="localizacao">Resultado da tentativa, nulo quando a estação não consultou.</param>
        /// <param name="serie">Série da nota.</param>
        /// <param name="numero">Número da nota.</param>
        public static string MontarMensagemSemConclusao(ResultadoLocalizacaoChave localizacao, int serie, int numero)
        {
            string notaEtiqueta = $"nota fiscal série {serie} nº {numero}";

            // A null result, or any status not listed, falls through to the generic message below.
            switch (localizacao?.Situacao)
            {
                case SituacoesLocalizacaoChave.NaoEncontrada:
                    return MontarBlocos(
                        $"A {notaEtiqueta} ainda não consta na SEFAZ.",
                        $"Aguarde {MinutosMinimosDesdeEmissao} minutos desde a emissão e atualize o status novamente.");

                case SituacoesLocalizacaoChave.SemCertificado:
                    return MontarBlocos(
                        $"Não foi possível consultar a {notaEtiqueta} na SEFAZ.",
                        FormatarMotivo(localizacao.Motivo),
                        "Verifique o certificado digital e a conexão desta estação e tente novamente.");

                case SituacoesLocalizacaoChave.FalhaNaConsulta:
                    return MontarBlocos(
                        $"A SEFAZ não confirmou a situação da {notaEtiqueta}.",
                        FormatarMotivo(localizacao.Motivo),
                        "Tente novamente em alguns minutos.");
            }

            return MontarBlocos(
                $"Não foi possível atualizar o status da {notaEtiqueta}: ela está sem chave de acesso e os dados gravados não permitem recompô-la.",
                "Entre em contato com o suporte.");
        }

        /// <summary>
        /// Monta o aviso de uma nota confirmada como não transmitida.
        /// </summary>
        /// <param name="serie">Série da nota.</param>
        /// <param name="numero">Número da nota.</param>
        public static string MontarMensagemNaoTransmitida(int serie, int numero)
        {
            return MontarBlocos(
                $"A nota fiscal série {serie} nº {numero} não consta na SEFAZ: ela não chegou a ser transmitida.",
                "A situação foi alterada para Rejeitada e a nota pode ser reenviada mantendo a numeração.");
        }

        /// <summary>
        /// Monta o aviso de uma chave recomposta que a SEFAZ não reconheceu.
        /// </summary>
        /// <param name="situacao">Situação gravada antes da tentativa.</param>
        /// <param name="serie">Série da nota.</param>
        /// <param name="numero">Número da nota.</param>
        public static string MontarMensagemNaoConstaSemAlteracao(short? situacao, int serie, int numero)
        {
            string notaEtiqueta = $"nota fiscal série {serie} nº {numero}";

            // Situation 0 is treated here as already Rejected; any other value, including null,
            // gets the incomplete-key message.
            if (situacao == 0)
            {
                return MontarBlocos(
                    $"A {notaEtiqueta} não consta na SEFAZ: ela não chegou a ser transmitida.",
                    "A nota já está Rejeitada e pode ser reenviada mantendo a numeração.");
            }

            return MontarBlocos(
                $"A {notaEtiqueta} está com a chave de acesso incompleta, e a SEFAZ não reconheceu a chave recomposta a partir dos dados gravados.",
                "A situação da nota no sistema não foi alterada. Entre em contato com o suporte.");
        }

        private static string FormatarMotivo(string motivo)
        {
            // An empty reason returns an empty block, which MontarBlocos then drops, so no blank
            // paragraph appears.
            if (string.IsNullOrWhiteSpace(motivo))
                return "";

            string texto = motivo.Trim();
            // A final period is added only if it is missing, so "Timeout." stays as it is.
            return "Motivo: " + texto + (texto.EndsWith(".") ? "" : ".");
        }

        /// <summary>
        /// Blocks are joined with a blank line between them; null or whitespace blocks are skipped.
        /// </summary>
        private static string MontarBlocos(params string[] blocos)
        {
            return string.Join(
                Environment.NewLine + Environment.NewLine,
                blocos.Where(bloco => !string.IsNullOrWhiteSpace(bloco)));
        }
    }

}
