/*
 * Holds an account category's code, description and optional parent code, with no DRE group code.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.CategoriaContaModels
{
    public class CategoriaContaItem
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int? CodigoPai { get; set; }
    }
}
