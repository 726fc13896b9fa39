namespace Consumer.Abstractions.Data.V2
{
    /// <summary>
    /// How the loaded records are handed back: tracked by the unit of work or detached.
    /// </summary>
    public interface ISelectOptions
    {
        bool TrackEntity { get; set; }
    }
}
