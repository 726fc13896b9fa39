namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Um tamanho de produto, ou uma parte de um produto fracionado, com preço e sigla do tamanho.
    /// </summary>
    public class ProdutoTamanhoViewModel
    {
        public int Codigo { get; set; }
        public int CodigoCategoria { get; set; }
        public int CodigoTamanho { get; set; }
        public string Descricao { get; set; }
        public string Sigla { get; set; }
        public decimal Valor { get; set; }
        public int QtdMaximaPartes { get; set; }
        /// <summary>O tamanho tem perguntas ativas, que abrem o wizard.</summary>
        public bool HasWizard { get; set; }
    }
}
