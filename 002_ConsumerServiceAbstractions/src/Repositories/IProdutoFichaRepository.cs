using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTOFICHA keyed by int; a null tipo, or any value other than
    /// TipoDetalhePai, returns every record.
    /// </summary>
    public interface IProdutoFichaRepository : ICrudRepository<PRODUTOFICHA, int>
    {
        /// <summary>
        /// take inventory list by product
        /// </summary>
        /// <param name="tipo">
        /// seleciona todos a menos que informe TipoDetalhePai, esta por sua vez apenas dos pais (principais)
        /// qualquer outro valor será ignorado
        /// </param>
        IEnumerable<int> ListarCodigoProdutoFicha(int codProdutoDetalhe, ProdutoTipos? tipo);


        /// <summary>
        /// take inventory list by product
        /// </summary>
        /// <param name="tipo">
        /// seleciona todos a menos que informe TipoDetalhePai, esta por sua vez apenas dos pais (principais)
        /// qualquer outro valor será ignorado
        /// </param>
        IEnumerable<PRODUTOFICHA> ListarProdutoFicha(int codProdutoDetalhe, ProdutoTipos? tipo);

        /// <summary>
        /// Listar os produtos detalhe do pai
        /// </summary>
        /// <param name="codProdutoDetalhe"></param>
        /// <returns></returns>
        IEnumerable<PRODUTODETALHE> ListarProdutoDetalhe(int codProdutoDetalhe);
    }
}
