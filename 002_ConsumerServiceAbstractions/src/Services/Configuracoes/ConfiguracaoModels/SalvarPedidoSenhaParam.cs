/*
 * Input for saving the order password settings: a use flag, the starting number, the modules text
 * and two Cupom flags.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class SalvarPedidoSenhaParam
    {
        public bool Cupom { get; set; }
        public bool CupomNF { get; set; }
        public string Modulos { get; set; }
        public int NumeroInicial { get; set; }
        public bool Utilizar { get; set; }
    }
}
