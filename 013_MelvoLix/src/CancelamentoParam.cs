/*
 * Plain data holder for a cancellation request: Cnpj, Chave, Protocolo, Justificativa and
 * FusoHorario, all strings.
 */
namespace MelvoLix
{
    public class CancelamentoParam
    {
        public string Cnpj { get; set; }
        public string Chave { get; set; }
        public string Protocolo { get; set; }
        public string Justificativa { get; set; }
        public string FusoHorario { get; set; }
    }
}
