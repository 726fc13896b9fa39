using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTODETALHE keyed by int, with lookups by product, for sale, for
    /// complements and for prices.
    /// </summary>
    public interface IProdutoDetalheRepository : ICrudRepository<PRODUTODETALHE, int>
    {
        /// <summary>
        /// Returns the stock balance of a detail record as a decimal.
        /// </summary>
        decimal RetornarSaldo(int codigo);
        IEnumerable<decimal> SelecionarPrecosProduto(int codProduto);
        bool VerificarApenasInterno(int codProdutoDetalhe);

        /// <summary>
        /// Localizar o produto detalhe por código
        /// </summary>
        /// <param name="codigo">Código</param>
        PRODUTODETALHE Selecionar(int codigo);

        /// <summary>
        /// Localizar o produto detalhe
        /// </summary>
        /// <param name="codProduto">Código do produto</param>
        PRODUTODETALHE SelecionarPorProduto(int codProduto);

        /// <summary>
        /// Localizar o produto detalhe para venda
        /// </summary>
        /// <param name="codProduto">Código do produto</param>
        PRODUTODETALHE SelecionarPorProdutoVenda(int codProduto);

        /// <summary>
        /// Listar os complementos de um detalhe
        /// </summary>
        /// <param name="codProdutoDetalhe">código pai do produto base</param>
        IEnumerable<PRODUTODETALHE> ListarComplementos(int codProdutoDetalhe);

        /// <summary>
        /// Returns the highest sale price found among the given products.
        /// </summary>
        decimal SelecionarMaiorPrecoVenda(int[] produtos);

        /// <summary>
        /// Returns the category code of a detail record.
        /// </summary>
        int SelecionarCategoria(int codProdutoDetalhe);

        /// <summary>
        /// Lists the active details of a product.
        /// </summary>
        IEnumerable<PRODUTODETALHE> ListarPorProduto(int codProduto);
    }
}
