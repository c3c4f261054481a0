/*
 * Builds live views over a BindingList, an IndexedCollection, a DataTable and an XDocument, then
 * checks that each view, an index query and a live sum follow later changes to the source. Person
 * raises PropertyChanged from every setter, and that is how the live views learn of item edits.
 * People gives each test, including those in the other test classes, a fresh list of the same
 * three people.
 */
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq;
using C1.LiveLinq.AdoNet;
using C1.LiveLinq.Collections;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Xml;
using Xunit;

namespace LiveLinq002.Tests
{
    /// <summary>
    /// Each setter raises PropertyChanged even when the value it stores is unchanged.
    /// </summary>
    public class Person : INotifyPropertyChanged
    {
        string _name;
        int _age;
        string _city;

        public string Name { get { return _name; } set { _name = value; OnChanged("Name"); } }
        public int Age { get { return _age; } set { _age = value; OnChanged("Age"); } }
        public string City { get { return _city; } set { _city = value; OnChanged("City"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnChanged(string name)
        {
            var h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }

        public override string ToString() { return Name; }
    }

    /// <summary>Live views, indexed queries and live aggregates over each kind of source.</summary>
    public class LiveViewTests
    {
        /// <summary>
        /// Builds a new list on each call, so edits in one test never reach another.
        /// </summary>
        internal static BindingList<Person> People()
        {
            return new BindingList<Person>
            {
                new Person { Name = "Ann", Age = 30, City = "Oslo" },
                new Person { Name = "Bob", Age = 17, City = "Rome" },
                new Person { Name = "Cid", Age = 45, City = "Oslo" },
            };
        }

        [Fact]
        public void LiveViewOverBindingListUpdatesWhenItemIsAdded()
        {
            var people = People();
            var adults = people.AsLive().Where(p => p.Age >= 18);
            // The first check is a snapshot taken through ToArray. Enumerating adults again later
            // shows Dan, who passes the filter, and leaves out Eve, who is 10.
            Assert.Equal(new[] { "Ann", "Cid" }, adults.Select(p => p.Name).ToArray().AsEnumerable().OrderBy(n => n));

            people.Add(new Person { Name = "Dan", Age = 50, City = "Rome" });
            people.Add(new Person { Name = "Eve", Age = 10, City = "Rome" });

            // Enumerable.OrderBy is called explicitly so that the live view is enumerated as a
            // plain sequence.
            Assert.Equal(new[] { "Ann", "Cid", "Dan" }, Enumerable.OrderBy(adults, p => p.Name).Select(p => p.Name));
        }

        [Fact]
        public void SortingABindingListRaisesReset()
        {
            var people = new SortableBindingList<Person>();
            foreach (var p in People()) people.Add(p);
            int resets = 0;
            people.ListChanged += (s, e) => { if (e.ListChangedType == ListChangedType.Reset) resets++; };

            ((IBindingList)people).ApplySort(TypeDescriptor.GetProperties(typeof(Person))["Age"], ListSortDirection.Ascending);
            // Sorting by Age reorders to 17, 30, 45 and raises one Reset, not one event per moved
            // item.
            Assert.Equal(new[] { "Bob", "Ann", "Cid" }, people.Select(p => p.Name));
            Assert.Equal(1, resets);
        }

        [Fact]
        public void IndexedQueryUsesIndexAndFindsItems()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in People()) people.Add(p);
            people.Indexes.Add(p => p.City);

            var inOslo = people.Where(p => p.City == "Oslo").Select(p => p.Name).ToList();
            Assert.Equal(new[] { "Ann", "Cid" }, inOslo.OrderBy(n => n));
        }

        [Fact]
        public void LiveSumFollowsChanges()
        {
            var people = People();
            // 30 + 17 + 45 = 92. Adding Dan (8) gives 100, raising Ann from 30 to 40 gives 110,
            // and removing Bob (17) gives 93.
            var sum = people.AsLive().LiveSum(p => p.Age);
            Assert.Equal(92, sum.Value);

            people.Add(new Person { Name = "Dan", Age = 8 });
            Assert.Equal(100, sum.Value);

            people[0].Age = 40;
            Assert.Equal(110, sum.Value);

            people.RemoveAt(1);
            Assert.Equal(93, sum.Value);
        }

        [Fact]
        public void LiveViewOverDataTable()
        {
            var table = new DataTable("T");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Qty", typeof(int));
            table.Rows.Add("a", 1);
            table.Rows.Add("b", 5);

            // Only "b" has Qty above 2. The row added later with Qty 9 joins the view without it
            // being rebuilt.
            var big = table.AsLive().Where(r => r.Field<int>("Qty") > 2);
            Assert.Equal(new[] { "b" }, big.Select(r => r.Field<string>("Name")).ToArray().AsEnumerable());

            table.Rows.Add("c", 9);
            Assert.Equal(new[] { "b", "c" }, Enumerable.Select(big, r => r.Field<string>("Name")).OrderBy(n => n));
        }

        [Fact]
        public void LiveViewOverXDocument()
        {
            var doc = XDocument.Parse("<root><item n='1'/><item n='2'/></root>");
            // Chained Elements calls stay live, so an item appended under root raises the count
            // from 2 to 3.
            var items = doc.AsLive().Elements("root").Elements("item");
            Assert.Equal(2, Enumerable.Count(items));

            doc.Root.Add(new XElement("item", new XAttribute("n", "3")));
            Assert.Equal(3, Enumerable.Count(items));
        }
    }
}
