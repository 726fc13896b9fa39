namespace Consumer.Abstractions.Data.V2
{
    /// <summary>
    /// Criteria that pick the records of a repository query (Find, Count, Exists). Each data access
    /// technology brings its own form of the criteria.
    /// </summary>
    public interface IFilterParam
    {
    }
}
