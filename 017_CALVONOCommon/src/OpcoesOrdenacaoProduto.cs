using System.ComponentModel;

namespace CALVONO.Common
{
    public enum OpcoesOrdenacaoProduto
    {
        [Description("A")]
        Alfabetica = 0,
        [Description("M")]
        Manual = 1
    }
}
