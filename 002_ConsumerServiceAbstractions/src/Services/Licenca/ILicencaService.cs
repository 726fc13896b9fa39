/*
 * Contract that reads an auth DTO and a local SPackage, saves a package, and clears keys, each
 * result wrapped in a response.
 */
using Consumer.CommonObjects.Responses;

using CALVONO.Gestor.Dto;

using Consumer.ServiceAbstractions.Services.Licenca.LicencaModels;

namespace Consumer.ServiceAbstractions.Services.Licenca
{

	public interface ILicencaService
	{
		SingleResponse<MeldaniaAuthDto> RetornarMeldaNiaAuth();

		SingleResponse<SPackage> RetornaPacoteLocal();

		IExecutionResponse SalvarPacote(SPackage pkg);

		IExecutionResponse LimparChaves();
	}

}
