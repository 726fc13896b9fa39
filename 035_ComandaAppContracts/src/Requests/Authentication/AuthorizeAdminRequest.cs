namespace ComandaApp.Contracts.Requests.Authentication;

/// <summary>
/// Credenciais de um administrador que autoriza uma operação restrita.
/// </summary>
public class AuthorizeAdminRequest
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
