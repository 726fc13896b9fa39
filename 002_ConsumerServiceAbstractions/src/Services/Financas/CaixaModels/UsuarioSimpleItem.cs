
/*
 * Code and name of one user in a list.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    public class UsuarioSimpleItem
    {
        public int Codigo { get; set; }

        public string Nome { get; set; }
    }
}
