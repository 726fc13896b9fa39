using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTOS keyed by int; DesvincularConfigIcmsSemUso returns how many products
    /// were unlinked.
    /// </summary>
    public interface IProdutoRepository : ICrudRepository<PRODUTOS, int>
    {
        /// <summary>
        /// Localizar o produto com o detalhe
        /// </summary>
        /// <param name="codProdutoDetalhe"></param>
        /// <returns></returns>
        PRODUTOS SelecionarPorDetalhe(int codProdutoDetalhe);

        /// <summary>
        /// Desvincular os produtos que estão utilizando uma configuração de icms não usada no context
        /// </summary>
        /// <param name="codigoConfigIcms"></param>
        /// <returns></returns>
        int DesvincularConfigIcmsSemUso(short codigoConfigIcms);
    }
}
