/*
 * Per-order averages of people and value per person, with totals of attended, linked and overall
 * people.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PessoasPorPedido
    {
        public decimal MediaDePessoasPorPedido { get; set; }
        public decimal ValorMedioPorPessoa { get; set; }
        public int TotalPessoasAtendidas { get; set; }
        public int TotalPessoasVinculadas { get; set; }
        public int TotalPessoas { get; set; }
    }
}
