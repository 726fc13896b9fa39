namespace DeliveryIntegration.Domain.Models
{
    /// <summary>Cadastro de um provider do hub (DELIVERYHUBPROVIDER) como o hub o devolve.</summary>
    public class ProviderInfo
    {
    }

    /// <summary>Dados de um provider a gravar no cadastro do hub.</summary>
    public class ProviderUpdateParam
    {
    }
}
