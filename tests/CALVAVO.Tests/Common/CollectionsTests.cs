/*
 * Tests BulkObservableCollection and the copies made from it. AddRange should raise a single bulk
 * event holding all new items, while ordinary listeners get only a Reset. A filtered copy should
 * follow its source in both directions and check an item again when that item raises
 * PropertyChanged. A transformed copy should run its factory once per item.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using CALVAVO.Common.Collections;
using Xunit;

namespace CALVAVO.Tests.Common
{
    public class CollectionsTests
    {
        [Fact]
        public void AddRangeRaisesOneBulkChangeCarryingAllNewItems()
        {
            // The collection starts with one item, so the Reset that ordinary listeners get can be
            // shown to keep the earlier item alongside the added ones.
            var collection = new BulkObservableCollection<int> { 1 };
            var bulk = new List<NotifyCollectionChangedEventArgs>();
            var ordinary = new List<NotifyCollectionChangedEventArgs>();
            collection.CollectionChangedBulk += (s, e) => bulk.Add(e);
            collection.CollectionChanged += (s, e) => ordinary.Add(e);

            collection.AddRange(new[] { 2, 3, 4 });

            Assert.Single(bulk);
            Assert.Equal(new[] { 2, 3, 4 }, bulk[0].NewItems.Cast<int>());
            Assert.Single(ordinary);
            Assert.Equal(NotifyCollectionChangedAction.Reset, ordinary[0].Action);
            Assert.Equal(new[] { 1, 2, 3, 4 }, collection);
        }

        [Fact]
        public void FilteredCopyFollowsItsSourceAndActsOnIt()
        {
            var source = new BulkObservableCollection<int>(new[] { 1, 2, 3, 4 });
            var evens = source.CreateFilteredCopy(i => i % 2 == 0);
            Assert.Equal(new[] { 2, 4 }, evens);

            // Trace: 6 passes the even filter, removing 2 drops it from the copy, and 7 fails the
            // filter, so the copy goes from 2,4 to 4,6.
            source.Add(6);
            source.Remove(2);
            source.Add(7);
            Assert.Equal(new[] { 4, 6 }, evens);

            // Changes made on the copy reach the source: 8 is added to the source and 4 removed
            // from it, which leaves 1,3,6,7,8.
            evens.Add(8);
            evens.Remove(4);
            Assert.Equal(new[] { 1, 3, 6, 7, 8 }, source);
            Assert.Equal(new[] { 6, 8 }, evens);
        }

        [Fact]
        public void FilteredCopyChecksAnItemAgainWhenItChanges()
        {
            var item = new Flag();
            var source = new BulkObservableCollection<Flag>(new[] { item, new Flag { On = true } });
            var on = source.CreateFilteredCopy(f => f.On);
            var bulkCount = 0;
            on.CollectionChangedBulk += (s, e) => bulkCount++;

            // Only the item's PropertyChanged tells the copy about this change. The item keeps its
            // place in the source, so it should land before the item that was already on, with one
            // bulk change.
            item.On = true;

            Assert.Equal(2, on.Count);
            Assert.Same(item, on[0]);
            Assert.Equal(1, bulkCount);
        }

        [Fact]
        public void TransformedCopyFollowsItsSourceMakingEachItemOnce()
        {
            var source = new BulkObservableCollection<string>(new[] { "a", "b" });
            var made = 0;
            // The counter shows the factory runs once per item: twice when the copy is made, once
            // for "c", and not at all for the removal, which gives three.
            var upper = source.CreateTransform<string, string>(s => { made++; return s.ToUpper(); }, (s, d) => d);

            source.Add("c");
            source.Remove("a");

            Assert.Equal(new[] { "B", "C" }, upper);
            Assert.Equal(3, made);
        }

        [Fact]
        public void ItemAddedToAFilteredCopyOfATransformShowsUntilRemoved()
        {
            var source = new BulkObservableCollection<string>(new[] { "a", "" });
            // The empty string stays empty after ToUpper and fails the length filter, so the copy
            // starts with just "A".
            var copy = source.CreateTransform<string, string>(s => s.ToUpper(), (s, d) => d).CreateFilteredCopy(s => s.Length > 0);

            copy.Add("X");
            Assert.Equal(new[] { "A", "X" }, copy);

            copy.Remove("X");
            Assert.Equal(new[] { "A" }, copy);
        }

        /// <summary>
        /// Raises PropertyChanged on every set of On, even when the value is unchanged.
        /// </summary>
        private class Flag : INotifyPropertyChanged
        {
            private bool _on;

            public event PropertyChangedEventHandler PropertyChanged;

            public bool On
            {
                get { return _on; }
                set
                {
                    _on = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("On"));
                }
            }
        }
    }
}
