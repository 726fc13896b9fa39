/*
 * Tax situation codes as shorts whose numbers equal the codes in their names; for example,
 * Csosn102 is 102.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum SituacoesTributarias : short
    {
        Cst00 = 0,
        Cst20 = 20,
        Cst40 = 40,
        Cst41 = 41,
        Cst60 = 60,
        Cst90 = 90,
        Csosn102 = 102,
        Csosn300 = 300,
        Csosn500 = 500
    }
}
