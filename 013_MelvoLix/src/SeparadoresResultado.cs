using System.ComponentModel;

namespace MelvoLix
{
    /// <summary>
    /// Field separators of the replies; the Description is the separator itself.
    /// </summary>
    public enum SeparadoresResultado
    {
        [Description("|")]
        Pipe,
        [Description(";")]
        PontoVirgula,
        [Description(",")]
        Virgula
    }
}
