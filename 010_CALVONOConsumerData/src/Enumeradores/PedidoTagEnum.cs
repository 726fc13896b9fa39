/*
 * String constants, not an enum, giving the short tags for the mobile order states and the desktop
 * tag. Because they are consts, their text is compiled into each caller, so stored tags must keep
 * matching it exactly.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public static class PedidoTagEnum
    {
        public const string Mobile_NaoValidado = "M-NV";
        public const string Mobile_Processado = "M-P";
        public const string Mobile_ProcessadoComNovosItensInseridos = "M-P2";
        public const string Mobile_C = "M-C";
        public const string Mobile_CupomFiscalPendente = "M-CP";
        public const string Mobile_CupomFiscalEmitido = "M-CE";
        public const string Mobile_CupomFiscalFalhou = "M-CF";
        public const string Desktop = "D";
    }
}
