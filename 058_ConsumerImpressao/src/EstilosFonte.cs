namespace Consumer.Impressao
{
    /// <summary>Font style of a printed text.</summary>
    public enum EstilosFonte
    {
        Normal,
        Negrito,
        Italico
    }
}
