/*
 * Holds a minimal card operator: code and name only, without OperadoraCartaoDto's fiscal code.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class OperadoraCartaoModel
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
    }
}
