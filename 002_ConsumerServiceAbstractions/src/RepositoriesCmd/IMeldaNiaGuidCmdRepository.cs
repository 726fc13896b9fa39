/*
 * Thirteen parameterless commands, one for each entity named in its method. Each returns int?, so
 * callers must handle null.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IMeldaNiaGuidCmdRepository
    {
        /// <summary>
        /// With no arguments, the implementation alone decides which rows are updated.
        /// </summary>
        int? AtualizarGuidComboItem();

        int? AtualizarGuidComboItemOpcao();

        int? AtualizarGuidEtiquetas();

        int? AtualizarGuidTaxaEntrega();

        int? AtualizarGuidProdutos();

        int? AtualizarGuidProdutoDetalhe();

        int? AtualizarGuidProdutoDetalheComplemento();

        int? AtualizarGuidProdutoPersonalizado();

        int? AtualizarGuidProdutoTamanho();

        int? AtualizarGuidPromocao();

        int? AtualizarGuidWizard();

        int? AtualizarGuidWizardOpcoes();

        int? AtualizarGuidWizardPerguntas();
    }
}
