/*
 * Payment methods whose Description attributes carry upper-case text codes, for example TefPix
 * described as TEFPIX.
 */
using System.ComponentModel;

namespace Consumer.Services.Financeiro
{
    public enum MeiosPagamento
    {
        [Description("POS")]
        Pos,

        [Description("TEF")]
        Tef,

        [Description("TEFPIX")]
        TefPix,

        [Description("PIXONLINE")]
        PixOnline,

        [Description("DINHEIRO")]
        Dinheiro
    }
}
