/*
 * Operacao is a plain string; OperacoesSincronizacao holds its INSERT, UPDATE and DELETE values.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels
{
    public class MensagemInfo
    {
        public int CodigoOrigem { get; set; }
        public string DadosAlteracao { get; set; }
        public string Guid { get; set; }
        public string Operacao { get; set; }
    }
}
