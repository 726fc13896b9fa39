using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTOTAMANHO keyed by int, listing every size of one product.
    /// </summary>
    public interface IProdutoTamanhoRepository : ICrudRepository<PRODUTOTAMANHO, int>
    {
        /// <summary>
        /// Selecionar os todos os tamanhos do produto
        /// </summary>
        /// <param name="codProduto"></param>
        /// <returns></returns>
        IEnumerable<PRODUTOTAMANHO> SelecionarTamanhosProduto(int codProduto);

        /// <summary>
        /// Of the given codes, those not yet sent to the online catalogue.
        /// </summary>
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
    }
}
