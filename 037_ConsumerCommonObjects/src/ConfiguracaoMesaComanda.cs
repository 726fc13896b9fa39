namespace Consumer.CommonObjects
{
    /// <summary>
    /// Values of CONFIG.MESAOUCOMANDA: whether the house serves by table ("M") or by tab.
    /// </summary>
    public static class ConfiguracaoMesaComanda
    {
        public const string Mesa = "M";
    }
}
