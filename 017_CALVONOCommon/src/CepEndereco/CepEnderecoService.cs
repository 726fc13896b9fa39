using System;
using System.Configuration;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using Consumer.CommonObjects.Responses;

namespace CALVONO.Common.CepEndereco
{
    /// <summary>
    /// Consulta o endereço de um CEP num serviço web. O endereço do serviço vem da configuração
    /// "CepEnderecoUrl" (appSettings), com {0} no lugar do CEP.
    /// </summary>
    public class CepEnderecoService
    {
        public const string ChaveUrl = "CepEnderecoUrl";

        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public SingleResponse<EnderecoWsModel> RetornaEnderecoPorCep(string cep)
        {
            try
            {
                // Only the eight digits are sent: "01310-100" and "01310.100" give the same request.
                var digitos = (cep ?? "").Replace("-", "").Replace(".", "").Trim();
                if (digitos.Length != 8 || !long.TryParse(digitos, out _))
                    return new SingleResponse<EnderecoWsModel>(false, "CEP inválido.");

                var url = ConfigurationManager.AppSettings[ChaveUrl];
                if (string.IsNullOrWhiteSpace(url))
                    return new SingleResponse<EnderecoWsModel>(false, "Consulta de CEP não configurada.");

                var response = httpClient.GetAsync(string.Format(url, digitos)).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    return new SingleResponse<EnderecoWsModel>(false, "CEP não encontrado.");

                EnderecoWsModel endereco;
                using (var stream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                    endereco = (EnderecoWsModel)new DataContractJsonSerializer(typeof(EnderecoWsModel)).ReadObject(stream);

                if (endereco == null || endereco.Erro || (string.IsNullOrWhiteSpace(endereco.UF) && string.IsNullOrWhiteSpace(endereco.Cidade)))
                    return new SingleResponse<EnderecoWsModel>(false, "CEP não encontrado.");

                return new SingleResponse<EnderecoWsModel>(endereco);
            }
            catch (Exception ex)
            {
                return new SingleResponse<EnderecoWsModel>(ex);
            }
        }
    }
}
