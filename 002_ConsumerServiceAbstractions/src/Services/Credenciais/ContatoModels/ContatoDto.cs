using System;

namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    /// <summary>
    /// A contact as saved: copied by name onto CONTATOS, so each member overwrites its column. The
    /// account balance is not here, so a save never changes it. BloquearVendaAposLimite and
    /// ArquivarFiado hold "S" or "N".
    /// </summary>
    public class ContatoDto : ContatoInfo
    {
        public string FoneRecados { get; set; }
        public string RgOuIe { get; set; }
        public DateTime? DataNascimento { get; set; }
        public string Sexo { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Referencia { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Cep { get; set; }
        public string Uf { get; set; }
        public int? CodigoMunicipio { get; set; }
        public int? CodigoTaxaEntrega { get; set; }
        public int? CodigoClienteOrigem { get; set; }
        public decimal LimiteCreditoContaCorrente { get; set; }
        public string BloquearVendaAposLimite { get; set; }
        public string ArquivarFiado { get; set; }
        public string Observacao { get; set; }
    }
}
