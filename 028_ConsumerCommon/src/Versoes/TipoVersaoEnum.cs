namespace Consumer.Common.Versoes
{
    /// <summary>
    /// Edições do Consumer.
    /// </summary>
    public enum TipoVersaoEnum
    {
        Gratis = 0,
        Premium = 1,
        ConsumerProfissional = 2
    }
}
