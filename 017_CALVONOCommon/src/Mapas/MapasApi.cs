using System;
using System.Configuration;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CALVONO.Common.Http;
using Consumer.CommonObjects.Responses;

namespace CALVONO.Common.Mapas
{
    /// <summary>
    /// Geocodificação de endereços num serviço de mapas. O endereço do serviço vem da configuração
    /// "MapasGeocodeUrl" (appSettings), com {0} no lugar do endereço e {1} no lugar da chave da API.
    /// </summary>
    public class MapasApi
    {
        public const string ChaveUrl = "MapasGeocodeUrl";

        private readonly string chaveApi;

        public MapasApi(string chaveApi)
        {
            this.chaveApi = chaveApi;
        }

        /// <summary>
        /// Primeiro resultado da geocodificação do endereço; a posição fica em Model.geometry.location.
        /// </summary>
        public async Task<SingleResponse<GeocodeResultado>> ObterLatitudeLongitudeAsync(string logradouro, string numero, string bairro, string cidade, string uf, string cep)
        {
            try
            {
                var url = ConfigurationManager.AppSettings[ChaveUrl];
                if (string.IsNullOrWhiteSpace(url))
                    return new SingleResponse<GeocodeResultado>(false, "Serviço de mapas não configurado.");

                // "Rua A, 10 - Centro, Cidade - UF, CEP": the parts left empty are skipped.
                var endereco = string.Join(", ", new[] {
                    string.Join(", ", new[] { logradouro, numero }.Where(p => !string.IsNullOrWhiteSpace(p))),
                    bairro, cidade, uf, cep }.Where(p => !string.IsNullOrWhiteSpace(p)));

                var resposta = await ConsultaJsonHttp.ObterAsync<GeocodeResposta>(string.Format(url, Uri.EscapeDataString(endereco), Uri.EscapeDataString(chaveApi ?? ""))).ConfigureAwait(false);
                var resultado = resposta?.results?.FirstOrDefault();
                if (resultado?.geometry?.location == null)
                    return new SingleResponse<GeocodeResultado>(false, "Endereço não localizado.");

                return new SingleResponse<GeocodeResultado>(resultado);
            }
            catch (Exception ex)
            {
                return new SingleResponse<GeocodeResultado>(ex);
            }
        }
    }

    /// <summary>
    /// Resposta da geocodificação (chaves em minúsculas, como o serviço responde).
    /// </summary>
    [DataContract]
    public class GeocodeResposta
    {
        [DataMember]
        public string status { get; set; }

        [DataMember]
        public GeocodeResultado[] results { get; set; }
    }

    [DataContract]
    public class GeocodeResultado
    {
        [DataMember]
        public GeocodeGeometria geometry { get; set; }
    }

    [DataContract]
    public class GeocodeGeometria
    {
        [DataMember]
        public Location location { get; set; }
    }
}
