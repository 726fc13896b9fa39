/*
 * One combo item with its list of options, as IProdutoInfoService.ListarComboItemEstrutura returns
 * it.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ComboItemEstrutura
    {
        public ComboItemModel ComboItem { get; set; }
        public List<ComboItemOpcaoModel> ComboItemOpcoes { get; set; }
    }
}
