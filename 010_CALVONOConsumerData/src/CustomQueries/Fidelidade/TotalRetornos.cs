/*
 * Plain data holder pairing a contact code with an integer quantity.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class TotalRetornos
    {
        public int CodigoContato { get; set; }
        public int Quantidade { get; set; }
    }
}
