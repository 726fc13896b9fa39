namespace Consumer.Services.Fiscal
{
    /// <summary>Which tax settings a product validation checks; all of them unless switched off.</summary>
    public class ValidacaoProdutoParam
    {
        public bool ValidarIcms { get; set; } = true;
        public bool ValidarPis { get; set; } = true;
        public bool ValidarCofins { get; set; } = true;
    }
}
