/*
 * ICMS-ST base-calculation modes stored as short and numbered 0 through 5 without gaps, each with
 * a Portuguese display description.
 */
using System.ComponentModel;

namespace Consumer.Services.Fiscal
{
    public enum ModalidadesBCIcmsST : short
    {
        /// <summary>
        /// Zero is the default value, so an unset field reads as PrecoTabeladoMaximoSugerido.
        /// </summary>
        [Description("Preço tabelado ou máximo sugerido")] PrecoTabeladoMaximoSugerido = 0,
        [Description("Lista Negativa (valor)")] ListaNegativaValor = 1,
        [Description("Lista Positiva (valor)")] ListaPositivaValor = 2,
        [Description("Lista Neutra (valor)")] ListaNeutraValor = 3,
        [Description("Margem Valor Agregado (%)")] MargemValorAgregadoPercentual = 4,
        [Description("Pauta (valor)")] PautaValor = 5
    }
}
