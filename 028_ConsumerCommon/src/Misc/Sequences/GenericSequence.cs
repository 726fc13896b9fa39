/*
 * Wraps a content value with a sequence key and two flags. IsNew starts true and Removed starts
 * false. The class is marked Serializable.
 */
using Consumer.Abstractions.Misc;
using System;

namespace Consumer.Common.Misc.Sequences
{
    [Serializable]
    public class GenericSequence<T, U> : ISequence<T, U>
    {
        public T Sequence { get; set; }
        public U Content { get; set; }
        public bool IsNew { get; set; } = true;
        public bool Removed { get; set; }

        public GenericSequence() { }

        public GenericSequence(U value)
        {
            Content = value;
        }
    }
}
