/*
 * User view with an integer code and a name, and no behaviour.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    public class UsuarioInfoViewModel
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
    }
}
