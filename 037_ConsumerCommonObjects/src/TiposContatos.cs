namespace Consumer.CommonObjects
{
    /// <summary>
    /// Values of CONTATOS.TIPO (two characters): "CF" customer/supplier, "IF" the contact that
    /// stands for iFood on its orders.
    /// </summary>
    public static class TiposContatos
    {
        public const string ClienteFornecedor = "CF";
        public const string iFood = "IF";
    }
}
