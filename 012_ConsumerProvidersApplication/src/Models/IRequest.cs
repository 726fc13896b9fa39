namespace Consumer.Providers.Application.Models
{
    /// <summary>
    /// Contrato comum das requisições enviadas pelos providers.
    /// </summary>
    public interface IRequest
    {
        string ResourceUrl { get; set; }
        RequestMethod Method { get; set; }
        ContentType ContentType { get; }
    }
}
