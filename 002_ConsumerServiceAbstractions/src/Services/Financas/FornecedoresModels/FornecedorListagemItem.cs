/*
 * Holds a reduced supplier row with a subset of FornecedorDto's properties; the secondary phone,
 * street address parts, postal code and RgOuIe are left out.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.FornecedoresModels
{
    public class FornecedorListagemItem
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string RazaoSocial { get; set; }
        public string FonePrincipal { get; set; }
        public string Email { get; set; }
        public string CnpjOuCpf { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
    }
}
