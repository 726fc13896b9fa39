/*
 * Pairs the XML returned from sending a note with a flag that marks a communication failure.
 */
namespace CYSAREX.Componente.Fiscal
{
    public class RetornoEnvioNF
    {
        public bool FalhaComunicacao { get; set; }

        public string XmlRetornoEnvio { get; set; }
    }
}
