namespace ComandaApp.Domain.Enums;

/// <summary>
/// Define quais tabelas de processamento estão disponíveis no sistema
/// </summary>
public static class ProcessingQueueOptions
{
    /// <summary>
    /// These strings name the processing tables, so they must match the stored names exactly.
    /// </summary>
    public const string Pedido = "Pedido";
    public const string EstoqueMinimo = "EstoqueMinimo";
    public const string NovoPedido = "NovoPedido";
}
