namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>
    /// Um produto (detalhe) oferecido como complemento ou opção de combo, com a quantidade escolhida.
    /// </summary>
    public class ProdutoViewModel
    {
        public int Codigo { get; set; }
        public int CodigoCategoria { get; set; }
        public string Descricao { get; set; }
        public decimal Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
