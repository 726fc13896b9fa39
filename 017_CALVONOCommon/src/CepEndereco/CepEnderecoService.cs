using System;
using System.Configuration;
using CALVONO.Common.Http;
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

                var endereco = ConsultaJsonHttp.ObterAsync<EnderecoWsModel>(string.Format(url, digitos)).GetAwaiter().GetResult();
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
