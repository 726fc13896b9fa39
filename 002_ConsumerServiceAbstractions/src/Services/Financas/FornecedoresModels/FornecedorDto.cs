/*
 * Holds a full supplier record: names, two phones, email, an address split into separate parts,
 * and two document fields. FornecedorListagemItem carries a subset of these under the same
 * property names.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.FornecedoresModels
{
    public class FornecedorDto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string RazaoSocial { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneSecundario { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Cep { get; set; }
        public string Uf { get; set; }
        public string CnpjOuCpf { get; set; }
        public string RgOuIe { get; set; }
    }
}
