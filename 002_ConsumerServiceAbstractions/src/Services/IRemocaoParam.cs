/*
 * Carries a user code, an admin user code and a reason for a removal, all writable.
 */
namespace Consumer.ServiceAbstractions.Services
{
    public interface IRemocaoParam
    {
        int CodigoUsuario { get; set; }
        int CodigoUsuarioAdmin { get; set; }
        string Motivo { get; set; }
    }
}
