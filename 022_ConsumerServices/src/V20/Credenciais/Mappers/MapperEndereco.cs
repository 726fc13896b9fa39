/*
 * Converts ENDERECO entities into address info, DTO and option models, and writes DTO fields back
 * onto an entity. The info and option mappings start from MapObject and then adjust display text.
 * The DTO-to-entity path assigns each field by hand.
 */
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels;
using CALVONO.Common.Extensions;
using ContatoEntity = CALVONO.Consumer.Data.Entities.CONTATOS;
using EnderecoEntity = CALVONO.Consumer.Data.Entities.ENDERECO;

namespace Consumer.Services.V20.Credenciais.Mappers
{
    public static class MapperEndereco
    {
        public static EnderecoInfo MapToInfo(this EnderecoEntity source)
        {
            var mapped = source.MapObject<EnderecoInfo>();
            // Empty or null street, district and city show as "N/D" in the info model, and other
            // fields stay as mapped.
            if (string.IsNullOrEmpty(mapped.Logradouro)) mapped.Logradouro = "N/D";
            if (string.IsNullOrEmpty(mapped.Bairro)) mapped.Bairro = "N/D";
            if (string.IsNullOrEmpty(mapped.Cidade)) mapped.Cidade = "N/D";
            return mapped;
        }
        
        public static EnderecoDto MapToDto(this EnderecoEntity source)
        {
            return source.MapObject<EnderecoDto>();
        }
        
        /// <summary>
        /// Only the listed fields are assigned, so any column of dest not named here keeps its
        /// current value.
        /// </summary>
        public static void Map(this EnderecoDto source, EnderecoEntity dest)
        {
             dest.CODIGOCONTATO = source.CodigoContato;
             dest.CODIGOMUNICIPIO = source.CodigoMunicipio;
             dest.CODIGOPAIS = source.CodigoPais;
             dest.PRINCIPAL = source.Principal;
             dest.CEP = source.Cep;
             dest.LOGRADOURO = source.Logradouro;
             dest.NUMERO = source.Numero;
             dest.BAIRRO = source.Bairro;
             dest.CIDADE = source.Cidade;
             dest.UF = source.UF;
             dest.COMPLEMENTO = source.Complemento;
             dest.REFERENCIA = source.Referencia;
             dest.DESCRICAO = source.Descricao;
             dest.LAT = source.Lat;
             dest.LON = source.Lon;
        }


        public static OpcaoEnderecoModel Map(this EnderecoEntity source)
        {
            var mapped = source.MapObject<OpcaoEnderecoModel>();
            // Street and number are joined with a comma: LOGRADOURO "Rua A" with NUMERO "12" gives
            // "Rua A, 12", and NUMERO "" gives "Rua A". A null NUMERO is not equal to "", so it
            // gives "Rua A, ".
            mapped.Logradouro = source.LOGRADOURO + (source.NUMERO != "" ? ", "+source.NUMERO : "");

            return mapped;
        }
        
    }
}
