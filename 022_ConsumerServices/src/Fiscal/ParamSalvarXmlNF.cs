/*
 * Bundles the inputs for saving a note's XML: access key, folder, XML kind, the NFXml content and
 * a component flag.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;

namespace Consumer.Services.Fiscal
{
    public class ParamSalvarXmlNF
    {
        public bool EmiteViaComponente { get; set; }
        public string ChaveAcesso { get; set; }
        public string PastaXml { get; set; }
        public string TipoXml { get; set; }
        public NFXml NFXml { get; set; }
    }
}
