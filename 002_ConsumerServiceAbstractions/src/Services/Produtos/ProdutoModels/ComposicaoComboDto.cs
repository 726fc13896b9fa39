/*
 * Pairs one combo slot with its list of options; SalvarComboParam carries a list of these.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ComposicaoComboDto
    {
        public ComboItemDto Item { get; set; }
        public List<ComboItemOpcaoDto> Opcoes { get; set; }
    }
}
