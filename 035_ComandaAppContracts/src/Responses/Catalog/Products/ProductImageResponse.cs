namespace ComandaApp.Contracts.Responses.Catalog.Products;

/// <summary>
/// Imagem do produto; ImageData é um data URI em base64 e fica nulo quando o arquivo não existe.
/// </summary>
public class ProductImageResponse
{
    public string Path { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? ImageData { get; set; }
}
