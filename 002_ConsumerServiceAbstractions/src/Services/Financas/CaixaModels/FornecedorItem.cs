
/*
 * Code and name of one supplier in a list.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    public class FornecedorItem
    {
        public int Codigo { get; set; }

        public string Nome { get; set; }
    }
}
