using System.Runtime.Serialization;

namespace CALVONO.Common.CepEndereco
{
    /// <summary>
    /// Endereço devolvido pela consulta de CEP (chaves em minúsculas, como o serviço responde).
    /// </summary>
    [DataContract]
    public class EnderecoWsModel
    {
        [DataMember(Name = "cep")]
        public string Cep { get; set; }

        [DataMember(Name = "logradouro")]
        public string Logradouro { get; set; }

        [DataMember(Name = "bairro")]
        public string Bairro { get; set; }

        [DataMember(Name = "localidade")]
        public string Cidade { get; set; }

        [DataMember(Name = "uf")]
        public string UF { get; set; }

        /// <summary>
        /// True when the service answered that the CEP does not exist.
        /// </summary>
        [DataMember(Name = "erro")]
        public bool Erro { get; set; }
    }
}
