/*
 * Flat row for a customer listing, wider than ContatoDto. It adds the order count and last order
 * date, country, tags, current balance, and the insert and delete times. Most fields are nullable,
 * so absent values stay null.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class ClienteListagemItem
    {
        /// <summary>
        /// The birthday is kept as a separate nullable day and month, next to the full
        /// DataNascimento.
        /// </summary>
        public int? AniversarioDia { get; set; }
        public int? AniversarioMes { get; set; }
        public string Bairro { get; set; }
        /// <summary>
        /// A nullable bool here, while ContatoDto holds the same setting as an "S"/"N" string.
        /// </summary>
        public bool? BloquearVendaAposLimite { get; set; }
        public string Cep { get; set; }
        public string Cidade { get; set; }
        public string CnpjOuCpf { get; set; }
        public int Codigo { get; set; }
        public int? CodigoClienteOrigem { get; set; }
        /// <summary>
        /// CodigoMunicipio is text here but a nullable int in ContatoDto and EnderecoDto.
        /// </summary>
        public string CodigoMunicipio { get; set; }
        public int? CodigoPais { get; set; }
        public int? CodigoTaxaEntrega { get; set; }
        public int? CodigoTipoDocumentoDestinatario { get; set; }
        public decimal? ComissaoColaborador { get; set; }
        public string Complemento { get; set; }
        public DateTime? DataDelete { get; set; }
        public DateTime? DataInsert { get; set; }
        public DateTime? DataNascimento { get; set; }
        public DateTime? DataUltimoPedido { get; set; }
        public string DescricaoClienteOrigem { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string FoneCelular { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneRecados { get; set; }
        public bool? IcmsDesonDiminuiValorNF { get; set; }
        /// <summary>
        /// Coordinates are nullable decimals here, whereas EnderecoDto uses nullable doubles.
        /// </summary>
        public decimal? Lat { get; set; }
        public decimal? LimiteCreditoContaCorrente { get; set; }
        public decimal? Lon { get; set; }
        public string Nome { get; set; }
        public string Numero { get; set; }
        /// <summary>
        /// QtdPedidos is a non-nullable count, so it reads 0 when it is not filled.
        /// </summary>
        public int QtdPedidos { get; set; }
        public string Referencia { get; set; }
        public string RgOuIe { get; set; }
        public decimal? SaldoAtualContaCorrente { get; set; }
        public string Sexo { get; set; }
        public string Tags { get; set; }
        public string Uf { get; set; }
    }
}
