// Stands in for ElginWLib, the Elgin payment-terminal (TEF) device library; nothing here reaches a terminal.
namespace ElginWLib.Enums
{
    /// <summary>
    /// Kinds of terminal transaction, as the text saved in TEFTRANPAYGO.TIPOTRANSACAO (3 chars).
    /// </summary>
    public static class TipoTransacaoTEF
    {
        public const string Tef = "TEF";

        public const string Pix = "PIX";
    }
}
