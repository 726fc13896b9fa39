using System.ComponentModel;

namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Ambiente do servidor TEF.
    /// </summary>
    public enum TiposAmbienteTef : byte
    {
        [Description("Produção")]
        Producao = 0,

        [Description("Homologação")]
        Homologacao = 1
    }
}
