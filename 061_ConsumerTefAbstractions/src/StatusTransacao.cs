namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Situação de uma transação TEF, saved as TEFTRANPAYGO.STATUS; a new row carries 0 until it
    /// is confirmed or reversed.
    /// </summary>
    public enum StatusTransacao : short
    {
        Confirmado = 1,

        Estornado = 2
    }
}
