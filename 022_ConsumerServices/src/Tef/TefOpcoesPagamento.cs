using System.ComponentModel;

namespace Consumer.Services.Tef
{
    /// <summary>
    /// Opções para pagamento TEF
    /// </summary>
    public enum TefOpcoesPagamento : byte
    {
        /// <summary>
        /// Backed by byte with explicit values; SemprePerguntar is the default 0.
        /// </summary>
        [Description("Sempre perguntar")]
        SemprePerguntar = 0,

        [Description("Usar apenas TEF")]
        ApenasTef = 1
    }
}
