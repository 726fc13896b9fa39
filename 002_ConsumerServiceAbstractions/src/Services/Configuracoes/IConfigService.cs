/*
 * Declares setters for single settings; the client and computer codes are nullable, so either can
 * be saved empty.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Configuracoes
{
	public interface IConfigService
	{
		IExecutionResponse SalvarToken65(string valor);
		IExecutionResponse SalvarClienteGestor(int? codClienteGestor);
		IExecutionResponse SalvarComputadorGestor(int? codCompGestor);
		IExecutionResponse SalvarImportarProduto(bool valor);
	}
}
