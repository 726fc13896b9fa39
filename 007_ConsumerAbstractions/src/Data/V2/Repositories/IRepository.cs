namespace Consumer.Abstractions.Data.V2.Repositories
{
    /// <summary>
    /// Marks a repository of the V2 pattern, so units of work and factories can hold any of them.
    /// </summary>
    public interface IRepository
    {
    }
}
