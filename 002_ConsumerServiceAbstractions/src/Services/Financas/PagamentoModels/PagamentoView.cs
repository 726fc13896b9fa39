/*
 * Presents one payment for display. ValorEntregue adds the change to the paid amount, and three
 * read-only properties build strings using bold, size and color tags with CRLF line breaks.
 * ObservacaoFormat and ValorFormat both yield three lines when change exists and one line
 * otherwise, so their labels and values pair up row by row.
 */
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PagamentoView
    {
        public int Codigo { get; set; }
        public decimal Valor { get; set; }
        public string Descricao { get; set; }
        public string Observacao { get; set; }
        public decimal ValorTroco { get; set; }
        public int? CodigoCaixa { get; set; }
        public string Operadora { get; set; }
        public int? CodigoFormaPagamento { get; set; }
        public int? CodigoPos { get; set; }
        public string NumeroAutorizacao { get; set; }
        public long? CodTefTranPayGo { get; set; }
        /// <summary>
        /// For example, Valor 50.00 with ValorTroco 10.00 gives 60.00 handed over.
        /// </summary>
        public decimal ValorEntregue { get { return this.Valor + this.ValorTroco; } }

        public string DescricaoFormat
        {
            get
            {
                var texto = "<b>" + this.Descricao + "</b>";
                // Operadora goes in parentheses for most method codes, but for codes 18 and 21 it
                // goes on its own small line labelled Chave. An empty or null Operadora adds
                // nothing in either branch, and a null CodigoFormaPagamento takes the first
                // branch.
                if (string.IsNullOrEmpty(this.Operadora) == false &&
                    this.CodigoFormaPagamento != 18 &&
                    this.CodigoFormaPagamento != 21)
                {
                    texto += " (" + this.Operadora + ")";
                }
                else if (string.IsNullOrEmpty(this.Operadora) == false &&
                      (this.CodigoFormaPagamento == 18 ||
                      this.CodigoFormaPagamento == 21))
                {
                    texto += "\r\n<size=8>Chave: " + this.Operadora + "</size>";
                }

                // This compares only with the empty string, so a null Observacao passes the test
                // and appends an empty small line.
                if (this.Observacao != "")
                    texto += "\r\n<size=8>" + this.Observacao + "</size>";

                // The register tag is appended on the same line as whatever text came last.
                if (this.CodigoCaixa != null)
                    texto += " <size=8><color='DarkGray'>Caixa #" + this.CodigoCaixa.Value + "</color></size>";

                return texto;
            }
        }
        public string ObservacaoFormat
        {
            get
            {
                // Gives three labels when change was given, matching ValorFormat's three values,
                // and a single label otherwise.
                if (this.ValorTroco > 0)
                    return "Entregue:\r\n<b>Pago:</b>\r\n<color='Blue'><b>Troco:</b></color>";
                else
                    return "Pago:";
            }
        }

        public string ValorFormat
        {
            get
            {

                // For example, Valor 50 and ValorTroco 10 yield 60.00, a bold 50.00 and a blue
                // 10.00 on three lines; the "n2" format follows the current culture.
                if (this.ValorTroco > 0)
                    return this.ValorEntregue.ToString("n2") + "\r\n<b>" + this.Valor.ToString("n2") + "</b>\r\n<color='Blue'><b>" + this.ValorTroco.ToString("n2") + "</b></color>";
                else
                    return "<b>" + this.Valor.ToString("n2") + "</b>";
            }
        }
    }
}
