/*
 * Plain data for the invoice recipient; each property name starts with its layout tag (E02, E03,
 * E03a and so on), then the field name. Nothing here checks that only one of the three ids is
 * filled.
 */
namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    /// <summary>
    /// Recipient of the invoice (block E of the layout); one of CNPJ, CPF or foreign id is filled.
    /// </summary>
    public class NFeInfoDestinatario
    {
        public long? Codigo { get; set; }
        public int? CodContato { get; set; }
        public string E02_CNPJ { get; set; }
        public string E03_CPF { get; set; }
        public string E03a_idEstrangeiro { get; set; }
        public string E04_xNome { get; set; }
        public string E06_xLgr { get; set; }
        public string E07_nro { get; set; }
        public string E08_xCpl { get; set; }
        public string E09_xBairro { get; set; }
        /// <summary>
        /// Municipality and country codes are nullable ints, so an unset code stays distinct from
        /// zero; their names are kept as text in E11 and E15.
        /// </summary>
        public int? E10_cMun { get; set; }
        public string E11_xMun { get; set; }
        public string E12_UF { get; set; }
        public string E13_CEP { get; set; }
        public int? E14_cPais { get; set; }
        public string E15_xPais { get; set; }
        public string E16_fone { get; set; }
        public short? E16a_indIEDest { get; set; }
        public string E17_IE { get; set; }
        public string E19_email { get; set; }
    }
}
