namespace CALVONO.Common
{
    /// <summary>
    /// Funcoes que o Colaborador pode exercer.
    /// </summary>
    public enum FuncoesColaborador
    {
        /// <summary>
        /// Supervisor do Caixa
        /// </summary>
        Supervisor = 1,
        /// <summary>
        /// Atendente do Caixa
        /// </summary>
        Atendente = 2,
        /// <summary>
        /// Funcão extra do colaborador, que normalmente não esta no caixa central, neste caso ele atende nos dois caixas.
        /// </summary>
        Entregador = 3,
        /// <summary>
        /// Garçom: colaborador que atende mesas e comandas.
        /// </summary>
        ColaboradorGarcom = 4,
        /// <summary>
        /// Promotor de vendas: colaborador que atende no balcão.
        /// </summary>
        ColaboradorPromotoria = 5
    }
}
