/*
 * Exercises LiveLinq operators beyond plain filtering and sorting. Each test builds a live view
 * over a BindingList, IndexedCollection or ObservableCollection, reads it once, changes the source
 * and reads again, so the view is shown to follow without being rebuilt. The assertions read
 * LiveViewTests.People() as Ann (30, Oslo), Bob (17, Rome) and Cid (45, Oslo), in that order.
 * Results are read through Enumerable methods named by class, which enumerate the view's current
 * items. CityCount and Gadget are element types shaped for two of the tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Collections;
using C1.LiveLinq.LiveViews;
using Xunit;

namespace LiveLinq002.Tests
{
    /// <summary>The other live operators: group join, concat/union, select-many, average, binding list shape.</summary>
    public class OperatorTests
    {
        [Fact]
        public void GroupJoinLive()
        {
            var people = LiveViewTests.People();
            var cities = new BindingList<City> { new City { Name = "Oslo", Country = "NO" }, new City { Name = "Rome", Country = "IT" } };
            // Oslo matches Ann and Cid and Rome matches Bob, so the counts start at 2 and 1;
            // adding Dan in Rome must raise Rome to 2 and leave Oslo alone.
            var gj = cities.AsLive().GroupJoin(people.AsLive(), c => c.Name, p => p.City, (c, g) => new CityCount { Name = c.Name, People = g });
            Assert.Equal(new[] { "Oslo:2", "Rome:1" }, Enumerable.Select(gj, x => x.Name + ":" + x.People.Count()).ToArray());
            people.Add(new Person { Name = "Dan", City = "Rome" });
            Assert.Equal(new[] { "Oslo:2", "Rome:2" }, Enumerable.Select(gj, x => x.Name + ":" + x.People.Count()).ToArray());
        }

        [Fact]
        public void ConcatUnionLive()
        {
            var a = new BindingList<int> { 1, 2 };
            var b = new BindingList<int> { 2, 3 };
            // With a = {1, 2} and b = {2, 3}, Concat keeps the shared 2 twice (4 items) while
            // Union keeps it once (1, 2, 3); appending 4 to b gives 5 and 4, so both follow the
            // second source as well as the first.
            var c = a.AsLive().Concat(b);
            var u = a.AsLive().Union(b);
            Assert.Equal(4, Enumerable.Count(c));
            Assert.Equal(3, Enumerable.Count(u));
            b.Add(4);
            Assert.Equal(5, Enumerable.Count(c));
            Assert.Equal(4, Enumerable.Count(u));
        }

        [Fact]
        public void LiveAverageFollowsAdds()
        {
            var people = LiveViewTests.People();
            var avg = people.AsLive().LiveAverage(p => p.Age);
            // Ages 30 + 17 + 45 = 92 over three people; adding an 8-year-old makes 100 / 4 = 25,
            // compared to six decimal places.
            Assert.Equal(92 / 3.0, avg.Value, 6);
            people.Add(new Person { Name = "X", Age = 8 });
            Assert.Equal(25.0, avg.Value, 6);
        }

        [Fact]
        public void IndexedCollectionAsLiveSource()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            // The comparison is strict, so Ann (30) and Cid (45) pass and Bob (17) does not; the
            // later Age edit on people[0] drops Ann, so edits to an item held in an
            // IndexedCollection reach the view too.
            var view = people.AsLive().Where(p => p.Age > 18);
            Assert.Equal(2, Enumerable.Count(view));
            people.Add(new Person { Name = "X", Age = 40 });
            Assert.Equal(3, Enumerable.Count(view));
            people[0].Age = 1;
            Assert.Equal(2, Enumerable.Count(view));
        }

        [Fact]
        public void SelectManyLive()
        {
            var people = LiveViewTests.People();
            var cities = new BindingList<City> { new City { Name = "Oslo" }, new City { Name = "Rome" } };
            // Each city yields a nested live filter over people, flattened into names; Oslo gives
            // two and Rome one, and the added Oslo person must reach the inner view of the Oslo
            // city.
            var view = cities.AsLive().SelectMany(c => people.AsLive().Where(p => p.City == c.Name), (c, p) => p.Name);
            Assert.Equal(3, Enumerable.Count(view));
            people.Add(new Person { Name = "X", City = "Oslo" });
            Assert.Equal(4, Enumerable.Count(view));
        }

        [Fact]
        public void ViewAsIListForBinding()
        {
            var people = LiveViewTests.People();
            var view = people.AsLive().OrderBy(p => p.Name);
            // Binding code sees the view through the non-generic IList and ITypedList;
            // GetItemProperties(null) must list the item type's Name property, and the IList's
            // Count must grow as the source grows.
            var list = (System.Collections.IList)view;
            Assert.Equal(3, list.Count);
            var props = ((ITypedList)view).GetItemProperties(null);
            Assert.NotNull(props["Name"]);
            people.Add(new Person { Name = "Aaa" });
            Assert.Equal(4, list.Count);
        }

        [Fact]
        public void EnhancedItemAnswersAttributeQueries()
        {
            var people = LiveViewTests.People();
            var cities = new BindingList<City> { new City { Name = "Oslo", Country = "NO" } };
            var gj = cities.AsLive().GroupJoin(people.AsLive(), c => c.Name, p => p.City, (c, g) => new CityCount { Name = c.Name, People = g });
            // The group-join result object itself is cast to ICustomAttributeProvider, so the item
            // the view hands out must answer attribute queries and carry EnhancedObjectAttribute.
            var item = (System.Reflection.ICustomAttributeProvider)Enumerable.First(gj);
            Assert.True(item.IsDefined(typeof(EnhancedObjectAttribute), false));
        }

        [Fact]
        public void CurrentItemFollowsMoveOntoItsPosition()
        {
            var list = new System.Collections.ObjectModel.ObservableCollection<string> { "a", "b", "c", "d" };
            var currency = new CollectionCurrencyManager<string>(list);
            // The currency manager learns of moves only through this handler, so it is attached
            // before any move.
            list.CollectionChanged += currency.OnSourceChanged;
            currency.CurrentPosition = 2;
            // With a, b, c, d and c current at 2, moving a from 0 to 2 gives b, c, a, d, so c is
            // now at 1 and must stay current; the next move takes d from 3 to 1, giving b, d, c, a
            // with c back at 2.
            list.Move(0, 2);
            Assert.Equal("c", currency.CurrentItem);
            list.Move(3, 1);
            Assert.Equal("c", currency.CurrentItem);
        }

        [Fact]
        public void ChangedEventsOnTypeWithOverloadedIndexers()
        {
            var gadgets = new BindingList<Gadget> { new Gadget { Size = 1 }, new Gadget { Size = 5 } };
            // Gadget offers only a SizeChanged event and no INotifyPropertyChanged, so the filter
            // can learn of the Size edit only through that event.
            var big = gadgets.AsLive().Where(g => g.Size > 2);
            Assert.Equal(1, Enumerable.Count(big));
            gadgets[0].Size = 9;
            Assert.Equal(2, Enumerable.Count(big));
        }
    }

    /// <summary>
    /// Result element of the group joins; People holds the persons whose City equals Name.
    /// </summary>
    public class CityCount
    {
        public virtual string Name { get; set; }
        public virtual IEnumerable<Person> People { get; set; }
    }

    public class Gadget
    {
        int _size;
        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed between
        /// the check and the call cannot leave a null delegate to invoke.
        /// </summary>
        public int Size { get { return _size; } set { _size = value; var h = SizeChanged; if (h != null) h(this, EventArgs.Empty); } }
        public event EventHandler SizeChanged;
        /// <summary>
        /// The two indexer overloads give the type two properties named Item, the shape
        /// ChangedEventsOnTypeWithOverloadedIndexers needs.
        /// </summary>
        public int this[int i] { get { return i; } }
        public int this[string s] { get { return s.Length; } }
    }
}
