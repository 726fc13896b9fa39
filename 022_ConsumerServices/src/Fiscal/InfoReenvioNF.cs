namespace Consumer.Services.Fiscal
{
    /// <summary>The stored note a resend refers to.</summary>
    public class InfoReenvioNF
    {
        public long CodigoNotaFiscal { get; set; }
        public int NumNF { get; set; }
    }

    /// <summary>Environments of the online provider; the two homologation ones take the SAT manufacturer's test data.</summary>
    public enum TiposAmbienteGalroNix : byte
    {
        Producao,
        Homologacao,
        HomolocagaoControlID,
        HomolocagaoTancaAutomacao
    }

    public class DadosFabricanteSat
    {
        public string CnpjSoftwareHouse { get; set; }
        public string SignAc { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
    }

    /// <summary>Test data of the SAT manufacturers' homologation environments (only the software-house CNPJ is known here).</summary>
    public static class FabricantesSat
    {
        public static DadosFabricanteSat ControlID => new DadosFabricanteSat { CnpjSoftwareHouse = CnpjFabricanteSat.ControlID };
        public static DadosFabricanteSat Tanca => new DadosFabricanteSat { CnpjSoftwareHouse = CnpjFabricanteSat.Tanca };
    }
}
