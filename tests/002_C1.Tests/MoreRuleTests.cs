/*
 * Checks rules of updatable and live views. Row edits are buffered between BeginEdit and EndEdit,
 * and a filtered view re-evaluates a row only when its edit ends. Filters, projections and joins
 * follow property changes, DataTable views follow value changes, deletes and every form of
 * rollback, and XML views follow attribute and name changes. The last tests cover a
 * property-change listener on an IListSource and an attribute view.
 */
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq;
using C1.LiveLinq.AdoNet;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Xml;
using Xunit;

namespace LiveLinq002.Tests
{
    public class MoreRuleTests
    {
        /// <summary>
        /// Builds rows named k0, k1 and so on, with the given quantities in order.
        /// </summary>
        static DataTable Table(params int[] qty)
        {
            var table = new DataTable("T");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Qty", typeof(int));
            for (int i = 0; i < qty.Length; i++) table.Rows.Add("k" + i, qty[i]);
            return table;
        }

        [Fact]
        public void RowEditIsBufferedUntilEndEditAndUndoneByCancel()
        {
            var people = LiveViewTests.People();
            var view = people.AsLive().AsUpdatable();
            var row = view.Rows[0];

            // The buffered value is visible through the row only, and CancelEdit drops it. EndEdit
            // is what writes 31 to the item.
            row.BeginEdit();
            row["Age"] = 99;
            Assert.Equal(30, people[0].Age);          // not yet written to the item
            Assert.Equal(99, row["Age"]);             // but the row shows the edited value
            row.CancelEdit();
            Assert.Equal(30, people[0].Age);
            Assert.Equal(30, row["Age"]);

            row.BeginEdit();
            row["Age"] = 31;
            row.EndEdit();
            Assert.Equal(31, people[0].Age);
        }

        [Fact]
        public void FilteredRowLeavesViewWhenItsEditEnds()
        {
            var people = LiveViewTests.People();
            var adults = people.AsLive().Where(p => p.Age >= 18).AsUpdatable();
            var row = adults.Rows[0];

            // The filter is checked only when the edit ends. After EndEdit, Ann's age of 5 fails
            // Age >= 18 and only Cid remains.
            row.BeginEdit();
            row["Age"] = 5;
            Assert.Equal(2, Enumerable.Count(adults));   // still there while the edit is open
            row.EndEdit();
            Assert.Equal(5, people[0].Age);
            Assert.Equal(new[] { "Cid" }, Enumerable.Select(adults, p => p.Name));
        }

        [Fact]
        public void FilteredRowEditedBehindHiddenRowsStaysOnce()
        {
            var people = LiveViewTests.People();
            people.Add(new Person { Name = "Abe", Age = 10 });
            // Abe sorts first but is filtered out, so sorted and shown positions differ by one.
            // Re-evaluating Ann must map between the two so that she stays in the view exactly
            // once.
            var adults = people.AsLive().OrderBy(p => p.Name).Where(p => p.Age >= 18);
            Assert.Equal(new[] { "Ann", "Cid" }, Enumerable.Select(adults, p => p.Name));

            people[0].Age = 31;                          // Ann: sorted ordinal 1, shown at 0
            Assert.Equal(new[] { "Ann", "Cid" }, Enumerable.Select(adults, p => p.Name));
        }

        [Fact]
        public void RowWriteOutsideEditGoesStraightToItem()
        {
            var people = LiveViewTests.People();
            var view = people.AsLive().AsUpdatable();
            // Without BeginEdit the assignment is written to the item at once.
            view.Rows[1]["Name"] = "Rob";
            Assert.Equal("Rob", people[1].Name);
        }

        [Fact]
        public void SelectProjectionFollowsPropertyChange()
        {
            var people = LiveViewTests.People();
            // The projection is re-run for an item when its Name changes.
            var names = people.AsLive().Select(p => p.Name.ToUpper());
            Assert.Equal(new[] { "ANN", "BOB", "CID" }, names.ToArray().AsEnumerable());
            people[1].Name = "Bea";
            Assert.Equal(new[] { "ANN", "BEA", "CID" }, Enumerable.ToArray(names));
        }

        [Fact]
        public void JoinFollowsKeyChange()
        {
            var people = LiveViewTests.People();
            var cities = new BindingList<City>
            {
                new City { Name = "Oslo", Country = "NO" },
                new City { Name = "Rome", Country = "IT" },
            };
            // Bob moving to Oslo pairs him with NO. Cid moving to Nowhere leaves him with no
            // matching city, so he drops out of the join.
            var joined = people.AsLive().Join(cities.AsLive(), p => p.City, c => c.Name,
                (p, c) => new PersonCity { Name = p.Name, Country = c.Country });

            people[1].City = "Oslo";
            var pairs = Enumerable.Select(joined, x => x.Name + ":" + x.Country).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "Ann:NO", "Bob:NO", "Cid:NO" }, pairs);

            people[2].City = "Nowhere";
            pairs = Enumerable.Select(joined, x => x.Name + ":" + x.Country).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "Ann:NO", "Bob:NO" }, pairs);
        }

        [Fact]
        public void DataTableViewFollowsValueChangeAndDelete()
        {
            var table = new DataTable("T");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Qty", typeof(int));
            table.Rows.Add("a", 1);
            table.Rows.Add("b", 5);
            table.Rows.Add("c", 7);

            // Qty > 2 keeps b and c. Raising a to 10 brings it in (3 rows), and deleting b leaves
            // a and c.
            var big = table.AsLive().Where(r => r.Field<int>("Qty") > 2);
            Assert.Equal(2, Enumerable.Count(big));

            table.Rows[0]["Qty"] = 10;
            Assert.Equal(3, Enumerable.Count(big));

            table.Rows[1].Delete();
            Assert.Equal(new[] { "a", "c" }, Enumerable.Select(big, r => r.Field<string>("Name")).OrderBy(n => n));
        }

        [Fact]
        public void DataTableViewFollowsRollbacks()
        {
            // AcceptChanges makes Qty 1, 2, 3 the baseline, where Qty > 1 holds k1 and k2 with a
            // sum of 5. After the edits the view holds 10 + 3 + 20 = 33. Table-level RejectChanges
            // restores the baseline, so the view and the sum return to k1, k2 and 5.
            var table = Table(1, 2, 3);
            table.AcceptChanges();
            var big = table.AsLive().Where(r => r.Field<int>("Qty") > 1);
            var sum = big.LiveSum(r => r.Field<int>("Qty"));

            table.Rows[0]["Qty"] = 10;
            table.Rows[1].Delete();
            table.Rows.Add("k3", 20);
            Assert.Equal(33, sum.Value);
            table.RejectChanges();
            Assert.Equal(new[] { "k1", "k2" }, Enumerable.Select(big, r => r.Field<string>("Name")).OrderBy(n => n));
            Assert.Equal(5, sum.Value);

            // Row-level RejectChanges and CancelEdit each undo a single row's change. The view
            // ends as it started, with a sum of 5.
            table.Rows[2]["Qty"] = 0;
            table.Rows[2].RejectChanges();
            table.Rows[1].BeginEdit();
            table.Rows[1]["Qty"] = 0;
            table.Rows[1].CancelEdit();
            Assert.Equal(new[] { "k1", "k2" }, Enumerable.Select(big, r => r.Field<string>("Name")).OrderBy(n => n));
            Assert.Equal(5, sum.Value);
        }

        [Fact]
        public void IndexedFieldWithoutActionFindsRows()
        {
            // An indexed DataTable filtered on IndexedField finds the one row with Qty 5, which is
            // k1.
            var five = Table(1, 5).AsIndexed().Where(r => r.IndexedField<int>("Qty") == 5);
            Assert.Equal(new[] { "k1" }, five.Select(r => r.Field<string>("Name")).ToArray().AsEnumerable());
        }

        [Fact]
        public void XmlFilterFollowsAttributeChange()
        {
            var doc = XDocument.Parse("<root><item n='1'/><item n='2'/></root>");
            // Changing the first item's attribute from 1 to 5 makes it pass the filter, raising
            // the count from 1 to 2.
            var big = doc.AsLive().Elements("root").Elements("item").Where(e => (int)e.Attribute("n") > 1);
            Assert.Equal(1, Enumerable.Count(big));

            doc.Root.Elements("item").First().SetAttributeValue("n", "5");
            Assert.Equal(2, Enumerable.Count(big));
        }

        [Fact]
        public void XmlElementRenamedOutOfTheFilterLeavesView()
        {
            var doc = XDocument.Parse("<root><item/><item/></root>");
            var items = doc.AsLive().Elements("root").Elements("item");
            Assert.Equal(2, Enumerable.Count(items));

            // Renaming an element makes it fail Elements("item"), so it leaves the view.
            doc.Root.Elements().First().Name = "other";
            Assert.Equal(1, Enumerable.Count(items));
        }

        [Fact]
        public void ListSourceListenerStopsListeningToTheInnerList()
        {
            // ListHolder exposes its inner list through IListSource. The listener hears that
            // list's PropertyChanged, and after StopListening further raises are no longer
            // counted.
            var source = new ListHolder();
            var listener = global::PropertyChangeListener<ListHolder>.CreateDefault();
            int changes = 0;
            listener.PropertyChanged += (s, e) => changes++;

            listener.StartListening(source);
            source.Inner.Raise();
            Assert.Equal(1, changes);

            listener.StopListening(source);
            source.Inner.Raise();
            Assert.Equal(1, changes);
        }

        [Fact]
        public void XmlAttributesView()
        {
            // The attribute view follows additions and keeps document order: a, b, c.
            var element = XElement.Parse("<e a='1' b='2'/>");
            var attrs = element.AsLive().Attributes();
            Assert.Equal(new[] { "a", "b" }, Enumerable.Select(attrs, a => a.Name.LocalName));
            element.SetAttributeValue("c", "3");
            Assert.Equal(new[] { "a", "b", "c" }, Enumerable.Select(attrs, a => a.Name.LocalName));
        }
    }

    /// <summary>
    /// Raises a Count change only when Raise is called, not when items are added or removed.
    /// </summary>
    public class NotifyingList : System.Collections.Generic.List<int>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void Raise() { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count")); }
    }

    /// <summary>
    /// The single list it returns is the inner NotifyingList, so listeners must reach that list
    /// through GetList.
    /// </summary>
    public class ListHolder : IListSource
    {
        public readonly NotifyingList Inner = new NotifyingList();
        public bool ContainsListCollection { get { return false; } }
        public System.Collections.IList GetList() { return Inner; }
    }
}
