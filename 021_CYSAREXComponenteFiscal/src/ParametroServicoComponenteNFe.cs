/*
 * Groups the NFeX component, its dataset and the CnpjConsumer value into one parameter object.
 */
using NFeX;

namespace CYSAREX.Componente.Fiscal
{
    public class ParametroServicoComponenteNFe
    {
        public spdNFeX NFe { get; set; }

        public NFeDataSetX.spdNFeDataSetX NFeDataSet { get; set; }

        public string CnpjConsumer { get; set; }
    }
}
