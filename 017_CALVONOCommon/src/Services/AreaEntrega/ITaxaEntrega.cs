namespace CALVONO.Common.Services.AreaEntrega
{
    /// <summary>
    /// A delivery fee found for an address: its code and value.
    /// </summary>
    public interface ITaxaEntrega
    {
        int Codigo { get; }

        decimal Valor { get; }
    }
}
