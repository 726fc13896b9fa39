namespace ComandaApp.Contracts.Requests.CashRegister;

/// <summary>
/// Request para fechar caixa
/// </summary>
public class CloseCashRegisterRequest
{
    /// <summary>
    /// Saldo final informado pelo usuário (opcional).
    /// </summary>
    public decimal? InformedFinalBalance { get; set; }

    /// <summary>
    /// Usuário administrador para autorização (opcional)
    /// </summary>
    public string? AdminUsername { get; set; }

    /// <summary>
    /// Senha do administrador para autorização (opcional)
    /// </summary>
    public string? AdminPassword { get; set; }
}
