namespace Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels
{
    /// <summary>
    /// Tables whose rows are published to the online catalog; the value is the table name stored in
    /// FILASINCRONIZACAO.TABELA.
    /// </summary>
    public static class TabelasCatalogoOnline
    {
        public const string Categoria = "ETIQUETAS";
        public const string ComboItem = "COMBOITEM";
        public const string ComboItemOpcao = "COMBOITEMOPCAO";
        public const string Produto = "PRODUTO";
        public const string ProdutoDetalhe = "PRODUTODETALHE";
        public const string ProdutoDetalheComplemento = "PRODUTODETALHECOMPLEMENTO";
        public const string ProdutoPersonalizado = "PRODUTOPERSONALIZADO";
        public const string ProdutoTamanho = "PRODUTOTAMANHO";
        public const string Wizard = "WIZARD";
        public const string WizardOpcao = "WIZARDOPCOES";
        public const string WizardPergunta = "WIZARDPERGUNTAS";
    }
}
