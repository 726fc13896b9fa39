/*
 * Empty result type returned by IFidelidadeService.RetornarTransacao.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels
{
    public class RetornoTransacaoFidelidade
    {

    }
}
