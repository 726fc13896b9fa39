/*
 * Element that wraps Content under a read-only Sequence id, with settable IsNew and Removed flags.
 */
namespace Consumer.Abstractions.Misc
{
    public interface ISequence<TId, TType>
    {
        TId Sequence { get; }
        TType Content { get; }
        bool IsNew { get; set; }
        bool Removed { get; set; }
    }
}
