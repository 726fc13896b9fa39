/*
 * Kinds of loyalty campaign, with NaoInformado for a campaign whose kind is unset.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public enum TipoCampanha
    {
        Cashback = 0,
        Pontos = 1,
        NaoInformado = 2,
    }
}
