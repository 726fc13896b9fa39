namespace MelvoLix.NFe
{
    /// <summary>
    /// One payment (group YA). The card fields are written only when ComCartao is set.
    /// </summary>
    public class ConteudoEmissaoPagamento
    {
        public short indPag_YA01b { get; set; }
        public short tPag_YA02 { get; set; }
        public string xPag_YA02a { get; set; }
        public decimal vPag_YA03 { get; set; }
        public decimal vTroco_YA09 { get; set; }

        public bool ComCartao { get; set; }
        public short tpIntegra_YA04a { get; set; }
        public string CNPJ_YA05 { get; set; }
        public short? tBand_YA06 { get; set; }
        public string cAut_YA07 { get; set; }
        public short? WA05_cAdmCSat { get; set; }
    }
}
