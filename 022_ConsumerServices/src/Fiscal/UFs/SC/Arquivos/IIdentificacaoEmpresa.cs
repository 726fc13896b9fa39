/*
 * Company identification as settable strings: CNPJ, state and municipal registrations, and legal
 * name.
 */
namespace Consumer.Services.Fiscal.UFs.SC.Arquivos
{
    public interface IIdentificacaoEmpresa
    {
        string Cnpj { get; set; }
        string InscricaoEstadual { get; set; }
        string InscricaoMunicipal { get; set; }
        string RazaoSocial { get; set; }
    }
}
