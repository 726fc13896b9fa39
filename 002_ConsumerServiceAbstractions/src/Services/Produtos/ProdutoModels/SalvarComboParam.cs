/*
 * Save request for combos: a nullable moment and the list of slot-with-options compositions.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class SalvarComboParam
    {
        public DateTime? Momento { get; set; }
        public List<ComposicaoComboDto> Combos { get; set; }
    }
}
