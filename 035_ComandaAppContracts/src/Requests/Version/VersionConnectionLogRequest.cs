namespace ComandaApp.Contracts.Requests.Version;

/// <summary>
/// Request para registrar log de conexão.
/// </summary>
public class VersionConnectionLogRequest
{
    /// <summary>
    /// Descrição do evento de conexão.
    /// </summary>
    public string Description { get; set; } = string.Empty;
}
