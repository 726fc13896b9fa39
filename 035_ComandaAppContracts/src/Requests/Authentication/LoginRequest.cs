namespace ComandaApp.Contracts.Requests.Authentication;

/// <summary>
/// Credenciais do login do aplicativo.
/// </summary>
public class LoginRequest
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
