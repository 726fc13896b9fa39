/*
 * Holds a reduced payment method with code, description, fiscal code and a Sistema flag, which is
 * non-nullable here but nullable in FormaPagamentoDto.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class FormaPagamentoModel
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int CodigoFiscal { get; set; }
        public bool Sistema { get; set; }
    }
}
