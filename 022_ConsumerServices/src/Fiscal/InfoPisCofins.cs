namespace Consumer.Services.Fiscal
{
    /// <summary>PIS setting of a product: situation (CST), rate type ("P" percentage, "V" value) and rate.</summary>
    public class InfoPis
    {
        public string Situacao { get; set; }
        public string TipoAliquota { get; set; }
        public decimal Aliquota { get; set; }
    }

    /// <summary>COFINS setting of a product, as <see cref="InfoPis"/>.</summary>
    public class InfoCofins
    {
        public string Situacao { get; set; }
        public string TipoAliquota { get; set; }
        public decimal Aliquota { get; set; }
    }

    /// <summary>IVA of one item.</summary>
    public class IvaCalculado
    {
        public decimal ValorLiquido { get; set; }
        public decimal Percentual { get; set; }
        public decimal ValorIva { get; set; }
    }

    /// <summary>IVA summed over the items of an order.</summary>
    public class CalculoIvaItensInfo
    {
        public decimal ValorTotal { get; set; }
    }
}
