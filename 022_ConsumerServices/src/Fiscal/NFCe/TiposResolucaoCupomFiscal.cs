/*
 * Outcomes of resolving a fiscal receipt, ranging from no emission request and search errors to a
 * receipt found authorised, cancelled or rejected.
 */
namespace Consumer.Services.Fiscal.NFCe
{
    public enum TiposResolucaoCupomFiscal
    {
        Nenhum,
        NenhumaSolicitacaoEmissao,
        ErroRealizacaoPesquisa,
        PesquisaCupomComRetornoVazio,
        SituacaoIndefinida,
        CupomEncontradoAutorizado,
        CupomEncontradoCancelado,
        CupomEncontradoRejeitadoOuDenenado,
    }
}
