/*
 * Holds a card operator with an int code, a name and a fiscal code.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.OperadoraCartaoModels
{
    public class OperadoraCartaoDto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public int CodigoFiscal { get; set; }
    }
}
