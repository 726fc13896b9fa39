namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels
{
    /// <summary>
    /// Receipt header: the establishment's name, address, phone and tax ids.
    /// </summary>
    public class EstabelecimentoContaInfo
    {
        public string Nome { get; set; }
        public bool ExibeEndereco { get; set; }
        public EnderecoContaInfo Endereco { get; set; } = new EnderecoContaInfo();
        public string Telefone { get; set; }
        public bool ExibeCnpj { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }

        /// <summary>Online menu address; null when it is not advertised.</summary>
        public string EnderecoMeldaNia { get; set; }
    }
}
