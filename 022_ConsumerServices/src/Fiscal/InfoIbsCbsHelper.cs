/*
 * Builds an InfoIbsCbs from a CONFIGICMS row: it copies the two codes and the six rates and
 * reduction percentages, turning each null number into 0, then derives one effective rate per rate
 * and reduction pair.
 */
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal
{    
    public class InfoIbsCbsHelper
    {
        public static InfoIbsCbs CarregarConfigIbsCbs(CONFIGICMS configIcms)
        {
            // configIcms is read without a null check, so a null row throws here.
            var informacao = new InfoIbsCbs
            {
                CST_UB13 = configIcms.SITUACAOTRIBUTARIAIBSCBS,
                cClassTrib_UB14 = configIcms.CLASSIFICACAOTRIBIBSCBS,
                pIBSUF_UB18 = configIcms.ALIQUOTAIBSUF ?? 0,
                pRedAliq_UB27 = configIcms.PERCREDALIQIBSUF ?? 0,
                pIBSMun_UB37 = configIcms.ALIQUOTAIBSMUN ?? 0,
                pRedAliq_UB46 = configIcms.PERCREDALIQIBSMUN ?? 0,
                pCBS_UB56 = configIcms.ALIQUOTACBS ?? 0,
                pRedAliq_UB65 = configIcms.PERCREDALIQCBS ?? 0
            };

            // Must come after the initializer, because it reads the rates and reductions the
            // initializer just stored.
            informacao.pAliqEfet_UB28 = CalcularAliquotaEfetiva(informacao.pIBSUF_UB18, informacao.pRedAliq_UB27);
            informacao.pAliqEfet_UB47 = CalcularAliquotaEfetiva(informacao.pIBSMun_UB37, informacao.pRedAliq_UB46);
            informacao.pAliqEfet_UB66 = CalcularAliquotaEfetiva(informacao.pCBS_UB56, informacao.pRedAliq_UB65);

            return informacao;
        }

        private static decimal CalcularAliquotaEfetiva(decimal aliquota, decimal percentualReducao)
        {
            // Example: rate 10 with reduction 25 gives 10 * (1 - 0.25) = 7.5 before Truncar;
            // reduction 0 keeps the rate, 100 gives 0, above 100 goes negative.
            return FormatacaoHelper.Truncar(aliquota * (1 - (percentualReducao / 100)), 2);
        }
    }
}
