/*
 * Reversal request: the user, a reason, and whether a debit reversal is allowed.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels
{
    public class EstornoExtratoParam
    {
        public int CodigoUsuario { get; set; }
        public string Motivo { get; set; }
        public bool PermiteEstornoDebito { get; set; }
    }
}
