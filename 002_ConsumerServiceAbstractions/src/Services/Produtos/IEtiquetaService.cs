namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Categories (ETIQUETAS) of the products.
    /// </summary>
    public interface IEtiquetaService
    {
    }
}
