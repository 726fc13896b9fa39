/*
 * Element type that exposes only a read-only IsSaved flag; ISequenceList uses it as a constraint.
 */
namespace Consumer.Abstractions.Misc
{
    public interface IStoredElement<T>
    {
        bool IsSaved { get; }
    }
}
