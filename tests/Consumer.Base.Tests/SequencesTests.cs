/*
 * Pins the numbering, removal and cursor behaviour of SequenceList32, and the format and
 * uniqueness of SequenceGenerator.GenerateLong. Each list test builds its own list, so no state
 * passes between tests. The expectations follow one chain of calls at a time, such as Load, then
 * Find, Remove and MoveNext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Consumer.Common;
using Consumer.Common.Misc.Sequences;
using Xunit;

namespace Consumer.Base.Tests
{
    public class SequenceList32Tests
    {
        [Fact]
        public void Add_NumbersFromOneAfterTheHighest()
        {
            var lista = new SequenceList32<string>();

            Assert.Equal(1, lista.Add("a"));
            // The carried Sequence of 99 is ignored: Add hands out 2, one after the current
            // highest, 1.
            Assert.Equal(2, lista.Add(new Sequence32<string>("b") { Sequence = 99 }));
            lista.Remove(1);
            // After removing 1, the highest is still 2, so the next number is 3; numbers freed by
            // removal are not reused.
            Assert.Equal(3, lista.Add("c"));
            Assert.Equal(new[] { "b", "c" }, lista.Select(s => s.Content));
        }

        [Fact]
        public void Load_RenumbersCarriedSequences()
        {
            var lista = new SequenceList32<string>();
            // Both carried numbers are 7. Load numbers them afresh from 1 in load order and marks
            // each one new and not removed.
            lista.Load(new List<Sequence32<string>> { new Sequence32<string>("x") { Sequence = 7 }, new Sequence32<string>("y") { Sequence = 7 } });

            Assert.Equal(new int?[] { 1, 2 }, lista.Select(s => s.Sequence));
            Assert.True(lista.All(s => s.IsNew && !s.Removed));
        }

        [Fact]
        public void Remove_FlagsTheItemAndUnknownNumbersDiffer()
        {
            var lista = new SequenceList32<string>();
            lista.Load(new[] { "a", "b" });
            var a = lista.Find(1);

            lista.Remove(a);
            Assert.True(a.Removed);
            Assert.Null(lista.Find(1));

            // An item with no match is ignored, but an unknown number passed to Remove(int)
            // throws; the count stays 1 either way.
            lista.Remove(new Sequence32<string>("z") { Sequence = 50 });
            Assert.Throws<NullReferenceException>(() => lista.Remove(50));
            Assert.Equal(1, lista.Count);
        }

        [Fact]
        public void MarkAsRemoved_KeepsTheItem()
        {
            var lista = new SequenceList32<int>();
            lista.Add(10);

            lista.MarkAsRemoved(1);

            Assert.True(lista.Find(1).Removed);
            Assert.Equal(1, lista.Count);
            // Unlike Remove, the flagged item stays findable and counted; an unknown number throws
            // as Remove(int) does.
            Assert.Throws<NullReferenceException>(() => lista.MarkAsRemoved(2));
        }

        [Fact]
        public void Replace_MatchesBySequence()
        {
            var lista = new SequenceList32<string>();
            lista.Load(new[] { "a", "b" });

            lista.Replace(new Sequence32<string>("B") { Sequence = 2 });

            Assert.Equal("B", lista.Find(2).Content);
            Assert.Throws<NullReferenceException>(() => lista.Replace(new Sequence32<string>("?") { Sequence = 3 }));
        }

        [Fact]
        public void Indexer_SetInsertsAndShifts()
        {
            var lista = new SequenceList32<string>();
            lista.Load(new[] { "a", "b" });

            // Setting index 0 inserts before the existing items instead of overwriting "a", as the
            // three contents show.
            lista[0] = new Sequence32<string>("novo");

            Assert.Equal(new[] { "novo", "a", "b" }, lista.Select(s => s.Content));
        }

        [Fact]
        public void Position_FollowsAddRemoveAndMoveNext()
        {
            var lista = new SequenceList32<string>();
            Assert.Null(lista.Current);

            lista.Load(new[] { "a", "b" });
            Assert.Equal("a", lista.Current.Content);
            Assert.True(lista.MoveNext());
            Assert.Equal("b", lista.Current.Content);
            Assert.False(lista.MoveNext());

            // Removing the current item moves Current back to the previous one, and removing the
            // last item leaves it null.
            lista.Remove(2);
            Assert.Equal("a", lista.Current.Content);
            lista.Remove(1);
            Assert.Null(lista.Current);
        }
    }

    public class SequenceGeneratorTests
    {
        [Fact]
        public void GenerateLong_IsTimeFollowedByTwoDigitCounterAndUnique()
        {
            var antes = DateTime.Now;
            var numeros = new long[300];
            // All three hundred concurrent calls must differ, so the counter part has to hold
            // under contention.
            Parallel.For(0, numeros.Length, i => numeros[i] = SequenceGenerator.GenerateLong());

            Assert.Equal(numeros.Length, numeros.Distinct().Count());
            var texto = numeros.Min().ToString();
            Assert.Equal(19, texto.Length);
            // The first 17 digits are the timestamp and the last two the counter, so 17 + 2 gives
            // the 19 checked above.
            var momento = DateTime.ParseExact(texto.Substring(0, 17), "yyyyMMddHHmmssfff", null);
            // The lower bound is one millisecond early because the timestamp is cut to whole
            // milliseconds while antes keeps its fraction. A value taken later in the same
            // millisecond therefore parses to just before antes.
            Assert.InRange(momento, antes.AddMilliseconds(-1), DateTime.Now);
        }
    }
}
