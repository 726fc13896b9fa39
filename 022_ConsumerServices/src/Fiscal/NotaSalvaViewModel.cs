/*
 * Pairs a note's long Codigo with its SituacoesNFCe value.
 */
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal
{
    public class NotaSalvaViewModel
    {
        public long Codigo { get; set; }
        public SituacoesNFCe Situacao { get; set; }
    }
}
