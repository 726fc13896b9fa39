using Consumer.ServiceAbstractions.Services.Resumos;

namespace Consumer.Impressao.Services
{
    /// <summary>
    /// What a host needs to print the bill of an order: the layout settings of its printer, the bill's
    /// options, the bill itself and its text. Each host implements it over its own service factory.
    /// </summary>
    public interface IGerenciadorCupomV2
    {
        CupomSettings CriarCupomSettings();

        ResumoContaParam CriarResumoContaParam();

        CupomContaV2 CriarCupomConta(CupomSettings settings);

        /// <param name="ignorarImagens">True leaves the logo and QR codes out of the text.</param>
        GerenciadorConteudoTexto CriarGerenciadorConteudoTexto(CupomBaseV2 cupom, bool ignorarImagens);
    }
}
