/*
 * Promotion in force: code, how it changes the price, and its optional value or quantity.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels
{
    public class PromocaoAtiva
    {
        public int Codigo { get; set; }
        public TiposPromocao TipoPromo { get; set; }
        public decimal? ValorQtdPromocional { get; set; }
    }
}
