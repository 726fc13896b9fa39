/*
 * Holds one account category: its code, description, an optional parent category code and an
 * optional short DRE group code.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CategoriaContaModels
{
    public class CategoriaContaDto
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int? CodigoPai { get; set; }
        public short? CodigoGrupoDRE { get; set; }
    }
}
