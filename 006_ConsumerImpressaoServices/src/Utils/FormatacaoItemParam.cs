namespace Consumer.Impressao.Services.Utils
{
    /// <summary>
    /// How <see cref="FormatacaoImpressao"/> writes an item line.
    /// </summary>
    public class FormatacaoItemParam
    {
        /// <summary>The item's value includes its add-ons, which then show no value of their own.</summary>
        public bool ResumirTotal { get; set; }
        public bool ExibeObservacoes { get; set; }
        public bool ExibeComplementos { get; set; }

        /// <summary>Indentation the caller puts before the line.</summary>
        public string Margem { get; set; } = "";
    }

    /// <summary>
    /// The texts of one item or add-on line: quantity (with its trailing space), name, unit value and total.
    /// </summary>
    public class ItemFormatado
    {
        public string Quantidade { get; set; }
        public string Nome { get; set; }
        public string ValorUnitario { get; set; }
        public string ValorTotal { get; set; }
    }
}
