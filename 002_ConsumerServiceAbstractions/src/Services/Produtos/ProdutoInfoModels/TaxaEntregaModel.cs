/*
 * Delivery time in minutes; nullable, so it may be unknown.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class TaxaEntregaModel
    {
        public int? TempoEstimadoEmMinutos { get; set; }
    }
}
