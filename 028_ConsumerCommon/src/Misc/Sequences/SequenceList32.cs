/*
 * Keeps an ordered list of wrapped items and numbers each one above the highest sequence already
 * present. Callers can find, replace, remove or flag entries by that number. The class is also its
 * own enumerator over a position field, while foreach uses the inner list's enumerator, so the two
 * don't affect each other. Adding and removing reset position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Common.Misc.Sequences
{
    [Serializable()]
    public class SequenceList32<TType> : IEnumerable<Sequence32<TType>>, IEnumerable, IEnumerator<Sequence32<TType>>, IDisposable
    {
        /// <summary>
        /// Backing store in insertion order; a sequence number need not match its index.
        /// </summary>
        private readonly List<Sequence32<TType>> lista;

        public Sequence32<TType> this[int index]
        {
            get { return lista[index]; }
            // Setting inserts at the index and shifts later entries up; the old entry stays, and
            // the new one's Sequence is left as given.
            set { lista.Insert(index, value); }
        }

        /// <summary>
        /// Cursor for the IEnumerator members; -1 means before the first item.
        /// </summary>
        int position = -1;

        public Sequence32<TType> Current
        {
            get
            {
                try
                {
                    // Returns null before the first MoveNext.
                    if (position < 0 || position > lista.Count)
                        return null;
                    else
                        return lista[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new System.InvalidOperationException();
                }
            }
        }

        object IEnumerator.Current => Current;

        public IEnumerator<Sequence32<TType>> GetEnumerator()
        {
            // foreach walks the inner list with its own enumerator, so it neither reads nor moves
            // position.
            return lista.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => lista.Count;

        public SequenceList32()
        {
            lista = new List<Sequence32<TType>>();
        }

        public SequenceList32(Sequence32<TType>[] list)
        {
            lista = list.ToList();
        }

        public SequenceList32(IEnumerable<Sequence32<TType>> list)
        {
            lista = list.ToList();
        }

        public SequenceList32<TType> Clone()
        {
            // Copies each wrapper with the same content, sequence and flags, so changes to the
            // clone's wrappers leave this list alone; contents of reference type are shared.
            return new SequenceList32<TType>(lista.Select(s => new Sequence32<TType>(s.Content) { Sequence = s.Sequence, IsNew = s.IsNew, Removed = s.Removed }));
        }

        public bool MoveNext()
        {
            position++;
            return (position < lista.Count);
        }

        public void Reset()
        {
            position = -1;
        }

        private Sequence32<TType> FindInternal(int sequence)
        {
            return lista
                .Where(r => r.Sequence == sequence)
                .FirstOrDefault();
        }

        private int AddInternal(Sequence32<TType> elto)
        {
            // The next number is the current maximum plus one, with a null sequence counting as 0.
            // Existing 1, 2 and 5 give 6, and an empty list starts at 1. Removing the highest lets
            // its number be reused. Any sequence already on the element is overwritten.
            int sequence = 0;
            if (lista.Any())
                sequence = lista.Max(r => r.Sequence.GetValueOrDefault());

            elto.Sequence = ++sequence;
            lista.Add(elto);

            // Puts the cursor on the first item if it was unset.
            if (lista.Any() && position < 0)
                position = 0;

            return sequence;
        }

        /// <summary>
        /// Removes the entry, moves the cursor to the first item or to -1 when the list is empty,
        /// and flags the removed wrapper so holders of it can tell.
        /// </summary>
        private void RemoveInternal(Sequence32<TType> elto)
        {
            // Remove(int) passes null for an unknown sequence, which ends here with an exception.
            if (elto == null)
                throw new NullReferenceException();

            lista.Remove(elto);
            if (lista.Any())
                position = 0;
            else
                position = -1;

            elto.Removed = true;
        }

        public Sequence32<TType> Find(int id)
        {
            return FindInternal(id);
        }

        /// <summary>
        /// Returns the sequence number given to the new item.
        /// </summary>
        public int Add(TType elto)
        {
            Sequence32<TType> n = new Sequence32<TType>(elto);
            return AddInternal(n);
        }

        public int Add(Sequence32<TType> sequence)
        {
            return AddInternal(sequence);
        }

        public void Replace(Sequence32<TType> newSequence)
        {
            // Matched by Sequence; the new wrapper takes the old one's index, and an unknown
            // sequence throws.
            int index = lista.FindIndex(r => r.Sequence == newSequence.Sequence);
            if (index < 0)
                throw new NullReferenceException();

            lista[index] = newSequence;
        }

        /// <summary>
        /// Throws for an unknown sequence, whereas the overload taking a wrapper ignores one.
        /// </summary>
        public void Remove(int sequencia)
        {
            Sequence32<TType> seqRemove = FindInternal(sequencia);
            RemoveInternal(seqRemove);
        }

        public void Remove(Sequence32<TType> sequence)
        {
            // Looks up by number, so a different wrapper with the same sequence removes the stored
            // entry; a null sequence looks up 0.
            Sequence32<TType> seqRemove = FindInternal(sequence.Sequence.GetValueOrDefault());

            if (seqRemove != null)
                RemoveInternal(seqRemove);
        }

        /// <summary>
        /// Flags the entry but keeps it in the list, so it still enumerates and counts; throws when
        /// the sequence is not found.
        /// </summary>
        public void MarkAsRemoved(int sequencia)
        {
            Sequence32<TType> seqRemove = FindInternal(sequencia);
            if (seqRemove == null)
            {
                throw new NullReferenceException();
            }
            seqRemove.Removed = true;
        }

        public void Load(IEnumerable<TType> eltos)
        {
            Sequence32<TType> elto;
            foreach (TType e in eltos)
            {
                elto = new Sequence32<TType>(e);
                AddInternal(elto);
            }
        }

        /// <summary>
        /// Each wrapper is renumbered as it is appended, so incoming Sequence values are
        /// overwritten.
        /// </summary>
        public void Load(List<Sequence32<TType>> eltos)
        {
            foreach (Sequence32<TType> seq in eltos)
            {
                AddInternal(seq);
            }
        }

        /// <summary>
        /// Only empties the list.
        /// </summary>
        public void Dispose()
        {
            if (lista != null)
                lista.Clear();
        }
    }

    /// <summary>
    /// Fixes the key to a nullable int, so a fresh wrapper has no number until AddInternal assigns
    /// one.
    /// </summary>
    [Serializable()]
    public class Sequence32<U> : GenericSequence<int?, U>
    {
        public Sequence32()
        {
        }

        public Sequence32(U value) : base(value) { }
    }
}
