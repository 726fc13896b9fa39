/*
 * Groups the NFCeX component, its dataset, the CnpjConsumer value and the RetornoSefaz text so
 * they pass as one object.
 */
using NFCeX;

namespace CYSAREX.Componente.Fiscal
{
    public class ParametroServicoComponenteNFCe
    {
        public spdNFCeX NFCe { get; set; }

        public NFCeDataSetX.spdNFCeDataSetX NFCeDataSet { get; set; }

        public string CnpjConsumer { get; set; }

        public string RetornoSefaz { get; set; }
    }
}
