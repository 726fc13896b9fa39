/*
 * Base class that parses delimited return strings into success or error fields. TratarRetorno
 * finds the separator and splits the text. It routes to the error handler when the first part is
 * EXCEPTION, or otherwise to a virtual success handler that subclasses override. Any exception
 * during this is caught and turned into an error result. After each call the return value equals
 * Sucesso, and MensagemOriginal keeps the raw input.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Runtime.InteropServices;

namespace MelvoLix
{
    public abstract class RetornoBase
    {
        public bool Sucesso { get; set; }
        public string TipoErro { get; set; }
        public string Mensagem { get; set; }
        public string InfoComplementar { get; set; }
        public string MensagemOriginal { get; set; }

        public RetornoBase() { }

        /// <summary>
        /// Parses at once using the default separator order. The virtual success handlers run from
        /// here before a derived constructor body, so anything that body sets is not yet available
        /// to them.
        /// </summary>
        public RetornoBase(string mensagem) : this()
        {
            // por padrão assume-se que o separador é o pipe
            TratarRetorno(mensagem);
        }

        /// <summary>
        /// Realiza o tratamento do retorno das funções da DLL da GalroNix
        /// </summary>
        /// <param name="retorno">Mensagem de retorno pela função da DLL</param>
        /// <param name="descricaoValoresRetorno">Descrição dos valores quando mensagem de sucesso</param>
        /// <param name="iniciarPor">Separador utliziado inicialmente para tentar apartir a mensagem</param>
        /// <returns></returns>
        public bool TratarRetorno(string retorno, [Optional] string descricaoValoresRetorno, [Optional] SeparadoresResultado? iniciarPor)
        {
            string separador = null;
            // Stored before the try, so the raw text is kept even when parsing fails.
            MensagemOriginal = retorno;
            var listaSeparadores = iniciarPor == null ? SeparadoresResultadoExtension.ListarSeparadores() : SeparadoresResultadoExtension.ListarSeparadores(iniciarPor.Value);
            try
            {
                // identifica o separador caso a informação tenha sido passada no retorno
                for (var i = 0; i < listaSeparadores.Length; i++)
                {
                    separador = listaSeparadores[i];
                    if (retorno.Contains(separador)) 
                        break;                    
                }

                var valores = retorno.Split(new string[] { separador }, System.StringSplitOptions.None);

                if (valores.Length == 0)
                {
                    Sucesso = false;
                    TipoErro = "Tipo de retorno inválido";
                    Mensagem = "Não possível realizar o tratamento do retorno.";
                }
                else if (valores[0] == "EXCEPTION")
                {
                    // Error replies have the form EXCEPTION, error type, message. Fewer than three
                    // parts make TratarRetornoErro throw, which ends in the catch below.
                    TratarRetornoErro(valores);
                }
                else
                {
                    // Without a description the one-argument handler runs, and with one the
                    // two-argument handler runs; subclasses override whichever they need.
                    if (string.IsNullOrEmpty(descricaoValoresRetorno))
                    {
                        TratarRetornoSucesso(valores);
                    }
                    else
                    {
                        TratarRetornoSucesso(valores, descricaoValoresRetorno);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every parsing exception, including index errors, becomes a failure carrying the
                // innermost exception's message.
                Sucesso = false;
                TipoErro = "Conteúdo de retorno inválido";
                Mensagem = ex.GetInnerMostExceptionMessage();
            }
            return Sucesso;
        }

        /// <summary>
        /// The base handlers do nothing, so Sucesso keeps its previous value (false on a new
        /// object) unless a subclass sets it.
        /// </summary>
        protected virtual void TratarRetornoSucesso(string[] valores)
        {

        }

        protected virtual void TratarRetornoSucesso(string[] valores, [Optional] string descricaoValoresRetorno)
        {

        }

        private void TratarRetornoErro(string[] valores)
        {
            Sucesso = false;
            TipoErro = valores[1];
            Mensagem = valores[2];
        }
    }

}
