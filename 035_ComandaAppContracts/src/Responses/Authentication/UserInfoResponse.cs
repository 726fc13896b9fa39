namespace ComandaApp.Contracts.Responses.Authentication;

/// <summary>
/// Dados básicos do usuário autenticado.
/// </summary>
public class UserInfoResponse
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
}
