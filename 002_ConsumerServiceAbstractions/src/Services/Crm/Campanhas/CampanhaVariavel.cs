namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    /// <summary>
    /// One campaign variable: NomeQrCode is the token used in the message text (e.g. @NomeCliente)
    /// and NomeMeta the name used in official-API templates ({{nomecliente}}).
    /// </summary>
    public class CampanhaVariavel
    {
        public string NomeQrCode { get; }
        public string NomeMeta { get; }
        public string Titulo { get; }
        public string Descricao { get; }
        public string Exemplo { get; }
        public string ValorPadrao { get; }

        public string TokenMeta => "{{" + NomeMeta + "}}";
        public bool EhLinkCardapio => NomeQrCode == CampanhaVariaveis.LinkCardapio;

        public CampanhaVariavel(string nomeQrCode, string nomeMeta, string titulo, string descricao, string exemplo, string valorPadrao)
        {
            NomeQrCode = nomeQrCode;
            NomeMeta = nomeMeta;
            Titulo = titulo;
            Descricao = descricao;
            Exemplo = exemplo;
            ValorPadrao = valorPadrao;
        }

        /// <summary>
        /// The example value as shown to the user; formatted, it is marked bold for the chat.
        /// </summary>
        public string MontarFraseExemplo(bool formatar = true)
        {
            return formatar ? $"*{Exemplo}*" : Exemplo;
        }
    }
}
