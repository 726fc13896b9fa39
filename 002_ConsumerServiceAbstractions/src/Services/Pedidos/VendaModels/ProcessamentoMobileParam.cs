/*
 * Holds mobile processing options: a station name, the operation origin, a quantity and an array
 * of tags, which is null unless set.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ProcessamentoMobileParam
    {
        public string NomeEstacao { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        public int Quantidade { get; set; }
        public string[] Tags { get; set; }
    }
}
