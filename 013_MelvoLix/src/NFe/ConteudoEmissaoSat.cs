namespace MelvoLix.NFe
{
    /// <summary>
    /// SAT data of a CF-e: layout version, software house CNPJ and its signature.
    /// </summary>
    public class ConteudoEmissaoSat
    {
        public string A03_versaoDadosEnt { get; set; }
        public string B11_CNPJ { get; set; }
        public string B12_signAC { get; set; }
    }
}
