/*
 * Holds a request's Codigo, CodNF and Serie, plus CodigoPedido and CodNFInfo, which may be null.
 */
namespace Consumer.Services.Fiscal
{
    public class SolicitacaoEnvioViewModel
    {
        public long Codigo { get; set; }
        public int CodNF { get; set; }
        public int Serie { get; set; }
        public int? CodigoPedido { get; set; }
        public long? CodNFInfo { get; set; }
    }
}
