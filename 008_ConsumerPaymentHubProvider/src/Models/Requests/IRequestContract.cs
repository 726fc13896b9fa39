namespace Consumer.PaymentHub.Provider.Models.Requests
{
    /// <summary>
    /// Contrato comum das requisições enviadas ao PaymentHub.
    /// </summary>
    public interface IRequest
    {
        string ResourceUrl { get; set; }
        RequestMethod Method { get; set; }
        ContentType ContentType { get; }
    }
}
