/*
 * List of sequences keyed by TId, supporting find, add and remove; TType must implement
 * IStoredElement<TType>.
 */
namespace Consumer.Abstractions.Misc
{
    public interface ISequenceList<TSequence, TType, TId> where TType : IStoredElement<TType>
    {
        TSequence Find(TId id);
        void Add(TSequence sequence);
        void Remove(TId id);
    }
}
