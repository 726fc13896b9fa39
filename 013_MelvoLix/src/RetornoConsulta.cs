/*
 * Query result that maps a comma-separated header of field names onto the split return values,
 * stored as name/value pairs in CamposValores. It succeeds only when the header and value counts
 * match.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MelvoLix
{
    public class RetornoConsulta : RetornoBase
    {
        public List<KeyValuePair<string, string>> CamposValores { get; set; }

        public RetornoConsulta()
        {
            CamposValores = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Reached only when descricaoValoresRetorno is non-empty. For header "a, b" and values 1
        /// and 2 it adds (a,1) and (b,2); names are trimmed but values are not. CamposValores is
        /// not cleared here, so a second parse appends to it.
        /// </summary>
        protected override void TratarRetornoSucesso(string[] valores, [Optional] string descricaoValoresRetorno)
        {
            Sucesso = false;
            var separador = ",";
            var cabecalho = descricaoValoresRetorno.Split(new string[] { separador }, System.StringSplitOptions.None);

            if (valores.Length != cabecalho.Length)
            {
                Sucesso = false;
                TipoErro = "Tipo de retorno inválido";
                Mensagem = $"Não possível tratar o retorno do método Consultar ({ this.MensagemOriginal }).";
                return;
            }

            for (var i = 0; i < cabecalho.Length; i++)
            {                
                var keyValue = new KeyValuePair<string, string>(cabecalho[i].Trim(), valores[i]);
                CamposValores.Add(keyValue);
            }
            Sucesso = true;
        }
    }
}
