using System.ComponentModel;

namespace CALVONO.Common
{
    public enum OpcoesOrdenacaoProduto
    {
        /// <summary>
        /// Descriptions are one-letter codes: A for Alfabetica and M for Manual. Every alias
        /// repeats its target's letter.
        /// </summary>
        [Description("A")]
        Alfabetica = 0,
        [Description("M")]
        Manual = 1,

        // Other names the callers use for the same stored values.
        [Description("A")]
        Descricao = Alfabetica,
        [Description("M")]
        Ordem = Manual,
        [Description("M")]
        Categoria = Manual,
        [Description("A")]
        DESCRICAO = Alfabetica,
        [Description("M")]
        ORDEM = Manual
    }
}
