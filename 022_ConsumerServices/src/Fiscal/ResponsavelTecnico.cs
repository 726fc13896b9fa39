/*
 * Plain contact records: IdentificacaoEmpresa inherits Cnpj, NomeContato, Email, Fone and idCSRT
 * from ResponsavelTecnico and adds RazaoSocial, Endereco and NomeComercial.
 */
namespace Consumer.Services.Fiscal
{
    public class ResponsavelTecnico
    {
        public string Cnpj { get; set; }
        public string NomeContato { get; set; }
        public string Email { get; set; }
        public string Fone { get; set; }
        public string idCSRT { get; set; }
    }

    public class IdentificacaoEmpresa : ResponsavelTecnico
    {
        public string RazaoSocial { get; set; }
        public string Endereco { get; set; }
        public string NomeComercial { get; set; }
    }
}
