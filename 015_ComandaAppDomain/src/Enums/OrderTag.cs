namespace ComandaApp.Domain.Enums
{
    /// <summary>
    /// Short tag strings compared exactly; the M-P2 tag applies only to orders that already carry
    /// M-P.
    /// </summary>
    public static class OrderTag
    {
        public const string Mobile_NaoValidado = "M-NV";
        public const string Mobile_Processado = "M-P";
        public const string Mobile_ProcessadoComNovosItensInseridos = "M-P2"; // Caso já tenha a tag Mobile_Processado e recebeu novos itens
        public const string Mobile_C = "M-C"; // Chegou problema na validação do Mobile
        public const string Mobile_CupomFiscalPendente = "M-CP"; // Pedido fiscal ainda não foi emitido
        public const string Mobile_CupomFiscalEmitido = "M-CE";
        public const string Mobile_CupomFiscalFalhou = "M-CF";
        public const string Desktop = "D"; // Controle de que é um pedido do desktop
    }
}
