/*
 * Declares an asynchronous diagnostic test returning DiagnosticoServicoModel, plus an enum naming
 * three services.
 */
using System.Threading.Tasks;
using Consumer.CommonObjects.Responses;
using Consumer.Services.Auth;

namespace Consumer.Services.Config
{
    public interface IDiagnosticoServicoService
    {
        Task<DiagnosticoServicoModel> RodarTesteAsync();
    }

    public enum DiagnosticoServicoEnum
    {
        Auth,
        Manager,
        MeldaNiaPolling
    }
}
