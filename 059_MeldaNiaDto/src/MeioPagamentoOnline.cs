namespace MeldaNia.Dto
{
    /// <summary>
    /// How the menu takes payments over the internet.
    /// </summary>
    public enum MeioPagamentoOnline
    {
        PaymentHub
    }
}
