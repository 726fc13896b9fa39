using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// Resets the online-catalogue upload state of a whole table, so its rows are sent again. Each
    /// returns the number of rows changed (null when the connection could not be opened).
    /// </summary>
    public interface ICatalogoOnlineCmdRepository : IRepository
    {
        int? ReiniciarEnvioCategoria();
        int? ReiniciarEnvioComboItem();
        int? ReiniciarEnvioComboItemOpcao();
        int? ReiniciarEnvioProduto();
        int? ReiniciarEnvioProdutoDetalhe();
        int? ReiniciarEnvioProdutoDetalheComplemento();
        int? ReiniciarEnvioProdutoPersonalizado();
        int? ReiniciarEnvioProdutoTamanho();
        int? ReiniciarEnvioWizard();
        int? ReiniciarEnvioWizardOpcao();
        int? ReiniciarEnvioWizardPergunta();
    }
}
