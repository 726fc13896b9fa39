using Consumer.CommonObjects.Responses;
using System;
using System.IO;

namespace Consumer.Common.TextFiles
{
    /// <summary>
    /// Appends lines to the file at the given path, creating the file if it does not exist.
    /// Failures come back in the response instead of being thrown.
    /// </summary>
    public class GeradorArquivo
    {
        private string caminho;

        public GeradorArquivo(string caminhoCompleto)
        {
            caminho = caminhoCompleto;
        }

        private ExecutionResponse Escrever(string linha)
        {
            try
            {
                // Each call opens, appends and closes the file and adds a line terminator after
                // the line.
                File.AppendAllLines(caminho, new string[] { linha });
                return new ExecutionResponse();
            }
            catch (Exception exc)
            {
                return new ExecutionResponse(exc);
            }
        }


        /// <summary>
        /// Escreve uma linha em um arquivo físico.
        /// </summary>
        /// <param name="linha">The linha.</param>
        /// <returns></returns>
        public ExecutionResponse EscreverLinha(string linha)
        {
            return Escrever(linha);
        }

        /// <summary>
        /// Escreve uma linha em um arquivo físico.
        /// </summary>
        /// <param name="linha">The linha.</param>
        /// <param name="tamanhoValido">Valor inteiro que determina o tamanho que a linha deve conter em caracteres. Caso o parâmetro seja diferente da linha, retorna uma resposta de falha com detalhes do que foi enviado.</param>
        public ExecutionResponse EscreverLinha(string linha, int tamanhoValido)
        {
            // A null line counts as length 0, so it passes only when tamanhoValido is 0.
            var tamLinha = (linha ?? "").Length;

            if (tamLinha != tamanhoValido)
            {
                // The rejected line is included in the message after a line break, to help locate
                // it.
                var msg = string.Format("O tamanho atual da linha ({0}) não corresponde com o esperado ({1})", tamLinha, tamanhoValido) + Environment.NewLine + linha;
                return new ExecutionResponse(false, msg);
            }
            else
            {
                return Escrever(linha);
            }

        }
    }
}
