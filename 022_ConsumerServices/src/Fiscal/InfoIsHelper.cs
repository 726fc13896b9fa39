/*
 * Copies the IS settings of a CONFIGICMS row into a new InfoIs, turning null rates into 0; it
 * computes nothing, and a null row throws.
 */
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal
{
    public class InfoIsHelper
    {
        public static InfoIs CarregarConfigIs(CONFIGICMS configIcms)
        {
            return new InfoIs        
            {
                CSTIS_UB02 = configIcms.SITUACAOTRIBUTARIAIS,
                cClassTribIS_UB03 = configIcms.CLASSIFICACAOTRIBIS,
                pIS_UB06 = configIcms.ALIQUOTAIS ?? 0,
                pISEspec_UB07 = configIcms.ALIQUOTAESPECIS ?? 0,
                uTrib_UB09 = configIcms.UNIDADETRIBUTAVELIS
            };
        }
    }
}
