/*
 * Serves as a node of a printed item tree: complements and children are lists of this same type,
 * so the tree can nest to any depth, and Quantidade is decimal, so it can hold fractions.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoItemPai
    {
        public List<ResumoItemPai> Complementos { get; set; }
        public List<ResumoItemPai> Filhos { get; set; }
        public string Nome { get; set; }
        public string Observacao { get; set; }
        public decimal Quantidade { get; set; }
    }
}
