/*
 * Five base names hold 0 to 4, and five aliases reuse them, so OK equals Igual (1) and Erro equals
 * NaoEncontrado (0).
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    public enum ResultadosVerificacaoTaxaEntrega
    {
        NaoEncontrado,
        Igual,
        Diferente,
        OrigemNula,
        ValorDivergente,
        OK = Igual,
        Erro = NaoEncontrado,
        MapeamentoLimpou = OrigemNula,
        MapeamentoAlterou = Diferente,
        ValorTaxaAlterou = ValorDivergente,
    }
}
