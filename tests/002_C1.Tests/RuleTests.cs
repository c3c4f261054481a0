/*
 * Checks the behaviour that live views and indexes rest on. Filters, ordering and grouping
 * re-evaluate when items are added, removed or edited, and joins pair new items. Live count, sum,
 * max, min and average keep current values. IndexedCollection indexes answer equality, range and
 * containment queries and stay in step with item changes. Every test starts from
 * LiveViewTests.People(), read as Ann (30, Oslo), Bob (17, Rome) and Cid (45, Oslo), or from a
 * small XML document, and names are sorted before comparing wherever the view's order is not under
 * test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Collections;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Xml;
using Xunit;

namespace LiveLinq002.Tests
{
    /// <summary>The rules the live views rest on: ordering, grouping, joins, filters and index upkeep.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Projects to names in view order so arrays can be compared; callers sort the result when
        /// order is not what they check.
        /// </summary>
        static string[] Names(IEnumerable<Person> people)
        {
            return people.Select(p => p.Name).ToArray();
        }

        [Fact]
        public void FilterDropsItemWhenItsPropertyChanges()
        {
            var people = LiveViewTests.People();
            var adults = people.AsLive().Where(p => p.Age >= 18);
            Assert.Equal(2, Enumerable.Count(adults));

            // Ann drops to 12 and must leave the view; then Bob reaching 33 must enter it, so a
            // property change is checked in both directions.
            people[0].Age = 12;
            Assert.Equal(new[] { "Cid" }, Names(adults));

            people[1].Age = 33;
            Assert.Equal(new[] { "Bob", "Cid" }, Names(adults).OrderBy(n => n));
        }

        [Fact]
        public void FilterFollowsRemoval()
        {
            var people = LiveViewTests.People();
            var adults = people.AsLive().Where(p => p.Age >= 18);
            // Index 0 is Ann, an adult, so only Cid remains.
            people.RemoveAt(0);
            Assert.Equal(new[] { "Cid" }, Names(adults));
        }

        [Fact]
        public void OrderByKeepsOrderOnAddAndChange()
        {
            var people = LiveViewTests.People();
            var byAge = people.AsLive().OrderBy(p => p.Age);
            // Ages are 17, 30 and 45, so Dan at 20 must be inserted between Bob and Ann rather
            // than appended.
            Assert.Equal(new[] { "Bob", "Ann", "Cid" }, Names(byAge));

            people.Add(new Person { Name = "Dan", Age = 20 });
            Assert.Equal(new[] { "Bob", "Dan", "Ann", "Cid" }, Names(byAge));

            people[2].Age = 1; // Cid becomes youngest
            Assert.Equal(new[] { "Cid", "Bob", "Dan", "Ann" }, Names(byAge));
        }

        [Fact]
        public void OrderByDescendingThenBy()
        {
            var people = LiveViewTests.People();
            people.Add(new Person { Name = "Abe", Age = 30, City = "Rome" });
            // Ages run 45, 30, 30, 17; Abe and Ann tie on 30, so ThenBy puts Abe before Ann.
            var ordered = people.AsLive().OrderByDescending(p => p.Age).ThenBy(p => p.Name);
            Assert.Equal(new[] { "Cid", "Abe", "Ann", "Bob" }, Names(ordered));
        }

        [Fact]
        public void GroupByMakesGroupsAndMovesItems()
        {
            var people = LiveViewTests.People();
            var byCity = people.AsLive().GroupBy(p => p.City);

            // Oslo starts with Ann and Cid and Rome with Bob.
            var groups = byCity.ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(2, groups["Oslo"]);
            Assert.Equal(1, groups["Rome"]);

            people.Add(new Person { Name = "Dan", Age = 5, City = "Pisa" });
            // Ann moves from Oslo to Rome and Dan opens a new Pisa group, giving Oslo 1, Rome 2
            // and Pisa 1.
            people[0].City = "Rome";
            // Groups with no members are filtered out before the dictionary is built.
            groups = byCity.Where(g => g.Count() > 0).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(1, groups["Oslo"]);
            Assert.Equal(2, groups["Rome"]);
            Assert.Equal(1, groups["Pisa"]);
        }

        [Fact]
        public void JoinPairsMatchingItemsAndFollowsAdds()
        {
            var people = LiveViewTests.People();
            var cities = new BindingList<City>
            {
                new City { Name = "Oslo", Country = "NO" },
                new City { Name = "Rome", Country = "IT" },
            };
            // The result selector builds a PersonCity for each pair, taking Country from the
            // matched city.
            var joined = people.AsLive().Join(cities.AsLive(), p => p.City, c => c.Name,
                (p, c) => new PersonCity { Name = p.Name, Country = c.Country });

            // Pairs are sorted as strings because the join's order is not under test.
            var pairs = joined.Select(x => x.Name + ":" + x.Country).ToArray().OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "Ann:NO", "Bob:IT", "Cid:NO" }, pairs);

            people.Add(new Person { Name = "Dan", Age = 9, City = "Rome" });
            pairs = Enumerable.Select(joined, x => x.Name + ":" + x.Country).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "Ann:NO", "Bob:IT", "Cid:NO", "Dan:IT" }, pairs);
        }

        [Fact]
        public void LiveCountAndMaxFollowChanges()
        {
            var people = LiveViewTests.People();
            // People aged 18 or over are Ann and Cid, so the count is 2, and the highest age is
            // 45.
            var count = people.AsLive().LiveCount(p => p.Age >= 18);
            var max = people.AsLive().LiveMax(p => p.Age);
            Assert.Equal(2, count.Value);
            Assert.Equal(45, max.Value);

            people.Add(new Person { Name = "Dan", Age = 70 });
            Assert.Equal(3, count.Value);
            Assert.Equal(70, max.Value);

            // Dan was appended at index 3; removing the current maximum must fall back to the next
            // highest, 45.
            people.RemoveAt(3);
            Assert.Equal(45, max.Value);
        }

        [Fact]
        public void AggregatesOfOneKindWithOtherSelectorsKeepTheirOwnValues()
        {
            // Aggregates of one kind on the same view, differing only by selector, must keep
            // separate values: sums 92 and 3 + 3 + 3 = 9, counts 2 and 1, maxima 45 and 3.
            var view = LiveViewTests.People().AsLive();
            Assert.Equal(92, view.LiveSum(p => p.Age).Value);
            Assert.Equal(9, view.LiveSum(p => p.Name.Length).Value);
            Assert.Equal(2, view.LiveCount(p => p.Age >= 18).Value);
            Assert.Equal(1, view.LiveCount(p => p.City == "Rome").Value);
            Assert.Equal(45, view.LiveMax(p => p.Age).Value);
            Assert.Equal(3, view.LiveMax(p => p.Name.Length).Value);
        }

        [Fact]
        public void NullableAggregatesSkipNullItems()
        {
            var people = LiveViewTests.People();
            // Bob's age is projected to null: ages 30, null, 45.
            var average = people.AsLive().LiveAverage(p => p.City == "Rome" ? (int?)null : p.Age);
            var sum = people.AsLive().Select(p => p.City == "Rome" ? (int?)null : p.Age).LiveSum();
            // Only the two non-null ages count: (30 + 45) / 2 = 37.5, and the sum is 75.
            Assert.Equal(37.5, average.Value);
            Assert.Equal(75, sum.Value);

            people.RemoveAt(1);                    // the null item, present since the first build
            // Removing an item that never contributed leaves both values unchanged.
            Assert.Equal(37.5, average.Value);
            Assert.Equal(75, sum.Value);
        }

        [Fact]
        public void LiveMinReportsNewValueAfterRemovingTheMinimum()
        {
            var people = LiveViewTests.People();
            var min = people.AsLive().LiveMin(p => p.Age);
            Assert.Equal(17, min.Value);
            int changes = 0;
            ((INotifyPropertyChanged)min).PropertyChanged += (s, e) => changes++;

            people.RemoveAt(1);                    // Bob, the minimum, forces a rebuild
            // The new minimum is Ann's 30, and the change raises PropertyChanged exactly once.
            Assert.Equal(30, min.Value);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void IndexedComparisonWithFractionalValueIsNotTruncated()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            // The Age index turns the comparisons below into index lookups; 17.5 must stay
            // fractional, since truncating it to 17 would let Bob pass >= and match ==.
            people.Indexes.Add(p => p.Age);

            Assert.Equal(new[] { "Ann", "Cid" }, Names(people.Where(p => p.Age >= 17.5)).OrderBy(n => n));
            Assert.Empty(people.Where(p => p.Age == 17.5));
        }

        [Fact]
        public void IndexedQueryWithRowDependentPrefixOrRepeatedContainsList()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            people.Indexes.Add(p => p.Name);
            people.Indexes.Add(p => p.Age);

            // The StartsWith argument is the row's own name rather than a constant, so it holds
            // for every row and all three come back.
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Names(people.Where(p => p.Name.StartsWith(p.Name))).OrderBy(n => n));

            var few = new[] { 17, 45 };
            var many = new[] { 30, 30, 30, 30 };
            // many repeats 30 and few holds 17 and 45; together they match each person, and each
            // name appears once despite the repeated 30s.
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Names(people.Where(p => many.Contains(p.Age) || few.Contains(p.Age))).OrderBy(n => n));
        }

        [Fact]
        public void IndexIsMaintainedWhenItemsChange()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            var byCity = people.Indexes.Add(p => p.City);

            Assert.Equal(new[] { "Ann", "Cid" }, Names(byCity.Find("Oslo")).OrderBy(n => n));

            people[0].City = "Rome";               // property change moves the item in the index
            people.Add(new Person { Name = "Dan", City = "Oslo" });
            people.RemoveAt(2);                    // Cid

            // Oslo now holds only Dan, since Ann moved and Cid was removed; Rome holds Ann and
            // Bob, and Pisa was never a key.
            Assert.Equal(new[] { "Dan" }, Names(byCity.Find("Oslo")));
            Assert.Equal(new[] { "Ann", "Bob" }, Names(byCity.Find("Rome")).OrderBy(n => n));
            Assert.True(byCity.ContainsKey("Rome"));
            Assert.False(byCity.ContainsKey("Pisa"));
        }

        [Fact]
        public void UniqueIndexRefusesDuplicateAndCollectionStaysAsItWas()
        {
            var people = new IndexedCollection<Person>();
            var byAge = people.Indexes.Add(p => p.Age);
            // With true passed, the Name index refuses a second Person with the same name.
            var byName = people.Indexes.Add(p => p.Name, true);
            people.Add(new Person { Name = "a" });
            Assert.Throws<NotSupportedException>(() => people.Add(new Person { Name = "a" }));
            Assert.Equal(1, people.Count);
            Assert.Equal(1, byName.Find("a").Count());
            // byAge was registered before byName, and the rejected Person also had Age 0; Find(0)
            // still returning one item shows it left no entry there.
            Assert.Equal(1, byAge.Find(0).Count());
        }

        [Fact]
        public void IndexRangeQueries()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            var byAge = people.Indexes.Add(p => p.Age);

            // Ages over 18 in ascending order are Ann (30) and Cid (45).
            Assert.Equal(new[] { "Ann", "Cid" }, Names(byAge.FindGreater(18, true, null, Order.Ascending)));
            // Ann at exactly 30 is included, so the true after the upper bound makes that bound
            // inclusive; Bob (17) is the other match.
            Assert.Equal(new[] { "Bob", "Ann" }, Names(byAge.FindBetween(10, true, 30, true, null, Order.Ascending)));
        }

        [Fact]
        public void XmlViewFollowsRemovalAndAttributeFilter()
        {
            // Root holds two item elements and one other, so Elements("item") sees 2 and
            // Elements() sees 3.
            var doc = XDocument.Parse("<root><item n='1'/><item n='2'/><other/></root>");
            var items = doc.AsLive().Elements("root").Elements("item");
            var all = doc.AsLive().Elements("root").Elements();
            Assert.Equal(2, Enumerable.Count(items));
            Assert.Equal(3, Enumerable.Count(all));

            // Element returns the first item; removing it from the tree must update both views.
            doc.Root.Element("item").Remove();
            Assert.Equal(1, Enumerable.Count(items));
            Assert.Equal(2, Enumerable.Count(all));

            // The explicit XAttribute-to-int conversion reads n, and only the remaining item,
            // n='2', passes.
            var big = items.Where(e => (int)e.Attribute("n") > 1);
            Assert.Equal(1, Enumerable.Count(big));
        }
    }

    /// <summary>A join result: LiveLinq subclasses it on the fly, so its properties are virtual.</summary>
    public class PersonCity
    {
        public virtual string Name { get; set; }
        public virtual string Country { get; set; }
    }

    public class City
    {
        /// <summary>
        /// Join and group-join partner for Person, matched by Name against Person.City.
        /// </summary>
        public string Name { get; set; }
        public string Country { get; set; }
    }
}
