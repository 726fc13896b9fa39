/*
 * A flat holder for a recipient's document type and number, name, address and phone.
 * CodigoMunicipio and CodigoPais are nullable, so absent codes stay null instead of zero.
 */
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal
{
    public class DadosDestinatarioViewModel
    {
        public TiposDocumentoDestinatario TipoDocumentoDestinatario { get; set; }
        public string NumeroDocumentoDestinatario { get; set; }
        public string Nome { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public string Fone { get; set; }
        public int? CodigoMunicipio { get; set; }
        public int? CodigoPais { get; set; }
        public string Municipio { get; set; }
        public string UF { get; set; }
    }
}
