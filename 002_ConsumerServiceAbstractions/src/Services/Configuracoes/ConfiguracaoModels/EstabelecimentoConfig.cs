using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Store identity data. Validation enforces only the maximum lengths given, not the format.
    /// </summary>
    public class EstabelecimentoConfig
    {
        /// <summary>
        /// CONSUMER/LOJA
        /// </summary>
        [StringLength(255)]
        public string NomeEstabelecimento { get; set; }

        /// <summary>
        /// CONSUMER/RAZAO_SOCIAL
        /// </summary>
        [StringLength(255)]
        public string RazaoSocial { get; set; }

        /// <summary>
        /// CONSUMER/CNPJ
        /// </summary>
        [StringLength(20)]
        public string Cnpj { get; set; }

        /// <summary>
        /// CONSUMER/IE
        /// </summary>
        [StringLength(20)]
        public string Ie { get; set; }

        /// <summary>
        /// CONSUMER, TELEFONE, NUMERO
        /// </summary>
        [StringLength(30)]
        public string Telefone { get; set; }

        /// <summary>
        /// CONSUMER/LINHA_1
        /// </summary>
        [StringLength(255)]
        public string Endereco { get; set; }

        /// <summary>
        /// CONSUMER/NUMERO_ENDERECO
        /// </summary>
        [StringLength(10)]
        public string Numero { get; set; }

        /// <summary>
        /// CONSUMER/COMPLEMENTO
        /// </summary>
        [StringLength(50)]
        public string Complemento { get; set; }

        /// <summary>
        /// CONSUMER/LINHA_2
        /// </summary>
        [StringLength(255)]
        public string Bairro { get; set; }

        /// <summary>
        /// CONSUMER/CIDADE
        /// </summary>
        [StringLength(255)]
        public string Cidade { get; set; }

        /// <summary>
        /// CONSUMER/UF
        /// </summary>
        [StringLength(2)]
        public string UF { get; set; }

        /// <summary>
        /// CONSUMER/CEP
        /// </summary>
        [StringLength(9)]
        public string Cep { get; set; }

        /// <summary>
        /// CONSUMER/UF_COD_CIDADE
        /// </summary>
        public int? CodigoUF { get; set; }

        /// <summary>
        /// CONSUMER/ID_CIDADE
        /// </summary>
        public int? CodigoMunicipio { get; set; }
    }
}
