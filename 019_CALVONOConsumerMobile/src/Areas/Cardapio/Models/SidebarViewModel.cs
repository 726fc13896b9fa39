using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Mobile.Areas.Cardapio.Models
{
    /// <summary>
    /// Menu lateral do cardápio: as categorias com produtos e quantos itens o pedido em
    /// andamento tem para revisar (null sem pedido).
    /// </summary>
    public class SidebarViewModel
    {
        public List<ETIQUETAS> Categorias { get; set; }

        public int? ItensParaRevisar { get; set; }
    }
}
