using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTODETALHECOMPLEMENTO keyed by int; Listar takes nullable codes so either
    /// side of the pair can be left unfiltered.
    /// </summary>
    public interface IProdutoDetalheComplementoRepository : ICrudRepository<PRODUTODETALHECOMPLEMENTO, int>
    {
        /// <summary>
        /// Listar os registros de um produto
        /// </summary>
        /// <param name="codProdutoDetalhe">Código do produto motor (visão geral)</param>
        /// <param name="codProdutoDetalheComplemento">Código do produto complemeto (visão detalhada)</param>
        IEnumerable<PRODUTODETALHECOMPLEMENTO> Listar(int? codProdutoDetalhe, int? codProdutoDetalheComplemento);

        /// <summary>
        /// Localizar o registro de um produto
        /// </summary>
        /// <param name="codProdutoDetalhe">Código do produto motor (visão geral)</param>
        /// <param name="codProdutoDetalheComplemento">Código do produto complemeto (visão detalhada)</param>
        PRODUTODETALHECOMPLEMENTO Selecionar(int codProdutoDetalhe, int codProdutoDetalheComplemento);
    }
}
