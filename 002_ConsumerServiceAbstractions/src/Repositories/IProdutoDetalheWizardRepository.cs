using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PRODUTODETALHEWIZARD keyed by int; its queries work on the general view,
    /// except VerificarPerguntasAtivasProduto, which uses the detailed view.
    /// </summary>
    public interface IProdutoDetalheWizardRepository : ICrudRepository<PRODUTODETALHEWIZARD, int>
    {
        /// <summary>
        /// Verifica se existem perguntas para o produto (Visão geral)
        /// </summary>
        /// <param name="codProdutoDetalhe">Código do produto</param>
        bool VerificarPerguntasAtivas(int codProdutoDetalhe);

        /// <summary>
        /// Lista os códigos de wizards ativos para o produto detalhe (Visão geral)
        /// </summary>
        /// <param name="codProdutoDetalhe">Código do produto detalhe</param>
        IEnumerable<int> ListarCodigoPerguntasAtivas(int codProdutoDetalhe);

        /// <summary>
        /// Localiza todos os códigos de produto detalhe (Visão geral) que tem Wizard ativo
        /// </summary>
        HashSet<int> ObterCodigosComWizardAtivo();

        /// <summary>
        /// Verifica se existem perguntas ativas para o produto (Visão detalhada)
        /// </summary>
        /// <param name="codProduto">Código do produto (Visão detalhada)</param>
        bool VerificarPerguntasAtivasProduto(int codProduto);
    }
}
