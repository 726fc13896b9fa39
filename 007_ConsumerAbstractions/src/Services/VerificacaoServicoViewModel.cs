/*
 * View model of three boolean flags, Existe, EmExecucao and VersaoMinima, which are all false by
 * default.
 */
namespace Consumer.Abstractions.Services
{
    public class VerificacaoServicoViewModel
    {
        public bool Existe { get; set; }
        public bool EmExecucao { get; set; }
        public bool VersaoMinima { get; set; }
    }
}
