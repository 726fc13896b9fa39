namespace Consumer.Logs.Text
{
    /// <summary>
    /// Optional file settings; when absent, no initial content is written and no size limit is
    /// applied.
    /// </summary>
    public class TextFileSettings
    {
        /// <summary>Conteúdo inicial a ser adicionado em novos arquivos.</summary>
        public string InitialContent { get; set; }

        /// <summary>Tamanho máximo do arquivo em Mb antes de criar um novo arquivo.</summary>
        public int? MaxSizeInMb { get; set; }
    }
}
