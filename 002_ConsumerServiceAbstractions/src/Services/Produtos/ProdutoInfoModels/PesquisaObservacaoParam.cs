/*
 * Observation search input holding the codes already selected.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class PesquisaObservacaoParam
    {
        public List<int> CodigosSelecionados { get; set; }
    }
}
