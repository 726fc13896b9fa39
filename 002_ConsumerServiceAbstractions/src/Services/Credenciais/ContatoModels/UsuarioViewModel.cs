/*
 * User view keyed by the linked contact code, with a name.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class UsuarioViewModel
    {
        public int CodigoContato { get; set; }
        public string Nome { get; set; }
    }
}
