/*
 * Holds one set of IS values; InfoIsHelper.CarregarConfigIs fills the codes, both rates and the
 * unit, leaving Codigo, base, quantity and amount at their defaults.
 */
namespace Consumer.Services.Fiscal
{
    public class InfoIs
    {
        public short Codigo { get; set; }
        public string CSTIS_UB02 { get; set; }
        public string cClassTribIS_UB03 { get; set; }
        public decimal vBCIS_UB05 { get; set; }
        public decimal pIS_UB06 { get; set; }
        public decimal pISEspec_UB07 { get; set; }
        public string uTrib_UB09 { get; set; }
        public decimal qTrib_UB10 { get; set; }
        public decimal vIS_UB11 { get; set; }
    }
}
