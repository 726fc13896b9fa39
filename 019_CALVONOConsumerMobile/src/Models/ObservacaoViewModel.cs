using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>Observações disponíveis para os produtos escolhidos.</summary>
    public class ObservacaoViewModel
    {
        /// <summary>
        /// Stays null until assigned, so set it before anything enumerates it.
        /// </summary>
        public IEnumerable<ItemExibicaoInt32> TodasObservacoes { get; set; }
    }
}
