namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Dados da tela de criação convertidos no payload de criação do template.
    /// </summary>
    public sealed class RascunhoTemplateMeta
    {
        public string NomeTecnico { get; set; }
        public string Corpo { get; set; }
        public string Rodape { get; set; }

        public bool IncluirImagem { get; set; }
        /// <summary>
        /// Montar does not read this property. The header uses the handle passed to it separately.
        /// </summary>
        public ArquivoImagemCabecalho ImagemAmostra { get; set; }

        public bool IncluirBotaoCupom { get; set; }
        /// <summary>
        /// This is required when IncluirBotaoCupom is true.
        /// </summary>
        public string CodigoCupomExemplo { get; set; }

        public bool IncluirBotaoCardapio { get; set; }
        /// <summary>URL do botão do cardápio.</summary>
        public string LinkCardapio { get; set; }
    }
}
