namespace ComandaApp.Contracts.Responses.Authentication;

/// <summary>
/// Resposta do login - contém o token JWT e informações básicas do usuário.
/// </summary>
public class LoginResponse
{
    /// <summary>
    /// Token JWT para autenticação nas requisições subsequentes.
    /// </summary>
    public string Token { get; set; } = string.Empty;

    /// <summary>
    /// Informações básicas do usuário autenticado.
    /// </summary>
    public UserInfoResponse User { get; set; } = new();
}
