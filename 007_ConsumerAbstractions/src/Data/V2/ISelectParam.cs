namespace Consumer.Abstractions.Data.V2
{
    /// <summary>
    /// Filter plus the page (Skip/Take) of a repository listing.
    /// </summary>
    public interface ISelectParam : IFilterParam, IPaginationOptions
    {
    }
}
