/*
 * Plain data holder pairing a product name with an integer quantity.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class ProdutoCampanha
    {
        public string NomeProduto { get; set; }
        public int Quantidade { get; set; }

    }
}
