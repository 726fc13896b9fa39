/*
 * Pairs a short group code, the same type as CategoriaContaDto.CodigoGrupoDRE, with a description.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CategoriaContaModels
{
    public class GrupoDREItem
    {
        public short Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
