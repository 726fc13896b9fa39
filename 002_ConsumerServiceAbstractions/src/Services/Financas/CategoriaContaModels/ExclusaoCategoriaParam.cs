/*
 * Groups a user code, an admin user code and a reason text, and implements IRemocaoParam.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CategoriaContaModels
{
    public class ExclusaoCategoriaParam : IRemocaoParam
    {
        public int CodigoUsuario { get; set; }
        public int CodigoUsuarioAdmin { get; set; }
        public string Motivo { get; set; }
    }
}
