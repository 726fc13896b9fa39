/*
 * Gives the outcome of a read as one of three values; 0 is ArquivoInexistente, so an unset value
 * means that case.
 */
namespace CALVONO.Consumer.Mobile.Helpers
{
    public enum ResultadoLeituraFbConfig
    {
        ArquivoInexistente = 0,
        ArquivoInvalido = 1,
        Sucesso = 2
    }
}
