namespace Consumer.Services.V20.Pedidos.Formatadores
{
    /// <summary>One line of the totals block of a delivery receipt, printed in Ordem order.</summary>
    internal class OrderTotalLine
    {
        public int Ordem { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
    }
}
