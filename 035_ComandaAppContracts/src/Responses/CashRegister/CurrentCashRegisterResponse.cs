namespace ComandaApp.Contracts.Responses.CashRegister;

/// <summary>
/// Response com status do caixa atual e permissões do usuário
/// </summary>
public class CurrentCashRegisterResponse
{
    /// <summary>
    /// Indica se o caixa está aberto
    /// </summary>
    public bool IsOpen { get; set; }

    /// <summary>
    /// ID do caixa atual (null se fechado ou modo simplificado)
    /// </summary>
    public int? Id { get; set; }

    /// <summary>
    /// Data/hora de abertura (null se fechado)
    /// </summary>
    public DateTime? OpeningDate { get; set; }

    /// <summary>
    /// Saldo inicial (null se fechado)
    /// </summary>
    public decimal? InitialBalance { get; set; }

    /// <summary>
    /// Saldo atual (null se fechado)
    /// </summary>
    public decimal? CurrentBalance { get; set; }

    /// <summary>
    /// Flag se o usuário pode visualizar histórico de caixas
    /// </summary>
    public bool CanViewHistory { get; set; }

    /// <summary>
    /// Flag se o usuário pode abrir/fechar caixa
    /// </summary>
    public bool CanOpenClose { get; set; }

    /// <summary>
    /// Flag se o usuário pode visualizar saldo
    /// </summary>
    public bool CanViewBalance { get; set; }

    /// <summary>
    /// Flag se a empresa usa caixa em modo simplificado ou detalhado
    /// </summary>
    public bool IsSimplifiedMode { get; set; }
}
