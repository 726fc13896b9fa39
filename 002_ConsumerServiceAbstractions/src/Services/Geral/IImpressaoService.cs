/*
 * Contract returning CozinhaInfo entries and, for a given machine ID string, a single string
 * result.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral.CozinhaModels;

namespace Consumer.ServiceAbstractions.Services.Geral
{
	public interface IImpressaoService
	{
		ListResponse<CozinhaInfo> ListarComImpressao();
		
		SingleResponse<string> RetornarImpressoraDelivery(string maquinaID);
	}

}
