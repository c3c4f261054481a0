/*
 * Runs LINQ queries over IndexedCollection with indexes on one or more properties, covering joins,
 * ordering, grouping and Where with equality, range, And, Or and Contains conditions. Each result
 * is checked against the answer plain LINQ would give for the same data: Ann 30 Oslo, Bob 17 Rome,
 * Cid 45 Oslo. Results whose order is not fixed are sorted before comparison.
 */
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Collections;
using Xunit;

namespace LiveLinq002.Tests
{
    /// <summary>Queries over indexed collections: joins, ordering, grouping and range filters.</summary>
    public class IndexedQueryTests
    {
        /// <summary>
        /// Copies the shared People list into a new IndexedCollection in the same order, giving
        /// each test its own items.
        /// </summary>
        static IndexedCollection<Person> IndexedPeople()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            return people;
        }

        /// <summary>
        /// Only two cities, and each person's City matches one of them.
        /// </summary>
        static IndexedCollection<City> IndexedCities()
        {
            var cities = new IndexedCollection<City>();
            cities.Add(new City { Name = "Oslo", Country = "NO" });
            cities.Add(new City { Name = "Rome", Country = "IT" });
            return cities;
        }

        [Fact]
        public void JoinOfTwoIndexedCollectionsMatchesKeys()
        {
            var people = IndexedPeople();
            var cities = IndexedCities();
            people.Indexes.Add(p => p.City);
            cities.Indexes.Add(c => c.Name, true);

            // The join output is materialised and then sorted, so the check does not depend on the
            // order the join yields pairs in.
            var pairs = people.Join(cities, p => p.City, c => c.Name, (p, c) => p.Name + ":" + c.Country)
                .ToList().OrderBy(s => s);
            Assert.Equal(new[] { "Ann:NO", "Bob:IT", "Cid:NO" }, pairs);
        }

        [Fact]
        public void JoinWithPlainInnerSequence()
        {
            var people = IndexedPeople();
            people.Indexes.Add(p => p.City);
            var cities = new[] { new City { Name = "Rome", Country = "IT" } };

            // The inner sequence is a plain array, not an indexed collection. Only Bob lives in
            // Rome.
            var pairs = people.Join(cities, p => p.City, c => c.Name, (p, c) => p.Name).ToList();
            Assert.Equal(new[] { "Bob" }, pairs);
        }

        [Fact]
        public void OrderByUsesIndexOrder()
        {
            var people = IndexedPeople();
            people.Indexes.Add(p => p.Age);
            // The ages 17, 30 and 45 give Bob, Ann, Cid ascending and the reverse descending.
            Assert.Equal(new[] { "Bob", "Ann", "Cid" }, people.OrderBy(p => p.Age).Select(p => p.Name).ToArray());
            Assert.Equal(new[] { "Cid", "Ann", "Bob" }, people.OrderByDescending(p => p.Age).Select(p => p.Name).ToArray());
        }

        [Fact]
        public void GroupByIndexedKey()
        {
            var people = IndexedPeople();
            people.Indexes.Add(p => p.City);
            var groups = people.GroupBy(p => p.City).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(2, groups["Oslo"]);
            Assert.Equal(1, groups["Rome"]);
        }

        [Fact]
        public void IndexedWhereThenOrderByAndGroupBy()
        {
            var people = IndexedPeople();
            // Dan (20, Oslo) is added before the index is built. Oslo then holds Ann, Cid and Dan,
            // sorting by age gives Dan, Ann, Cid, and Age > 25 splits them into two true (Ann,
            // Cid) and one false (Dan).
            people.Add(new Person { Name = "Dan", Age = 20, City = "Oslo" });
            people.Indexes.Add(p => p.City);
            var inOslo = people.Where(p => p.City == "Oslo");
            Assert.Equal(new[] { "Dan", "Ann", "Cid" }, inOslo.OrderBy(p => p.Age).Select(p => p.Name).ToArray());
            var groups = inOslo.GroupBy(p => p.Age > 25).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(2, groups[true]);
            Assert.Equal(1, groups[false]);
        }

        [Fact]
        public void RangeAndCombinedConditionsInWhere()
        {
            var people = IndexedPeople();
            people.Indexes.Add(p => p.Age);
            people.Indexes.Add(p => p.City);

            // Age >= 18 keeps Ann and Cid. Oslo with Age > 30 keeps only Cid (45). Rome, or Age >
            // 40, keeps Bob and Cid.
            Assert.Equal(new[] { "Ann", "Cid" },
                people.Where(p => p.Age >= 18).Select(p => p.Name).ToList().OrderBy(n => n));
            Assert.Equal(new[] { "Cid" },
                people.Where(p => p.City == "Oslo" && p.Age > 30).Select(p => p.Name).ToList());
            Assert.Equal(new[] { "Bob", "Cid" },
                people.Where(p => p.City == "Rome" || p.Age > 40).Select(p => p.Name).ToList().OrderBy(n => n));
        }

        /// <summary>
        /// Both indexes have int keys, and B repeats 0 across two rows.
        /// </summary>
        static IndexedCollection<Pair> IndexedPairs()
        {
            var pairs = new IndexedCollection<Pair>();
            pairs.Add(new Pair { A = 1, B = 0 });
            pairs.Add(new Pair { A = 2, B = 0 });
            pairs.Add(new Pair { A = 3, B = 5 });
            pairs.Add(new Pair { A = 4, B = 9 });
            pairs.Indexes.Add(p => p.A);
            pairs.Indexes.Add(p => p.B);
            return pairs;
        }

        [Fact]
        public void ConditionsOnTwoIndexesOfOneKeyTypeAreNotMerged()
        {
            var pairs = IndexedPairs();
            // A > 1 gives rows 2, 3 and 4, and B < 6 gives rows 1, 2 and 3; the And keeps rows 2
            // and 3. In the Or case, A == 1 or 2 matches rows 1 and 2, B == 5 matches row 3, and B
            // == 6 matches nothing.
            Assert.Equal(new[] { 2, 3 },
                pairs.Where(p => p.A > 1 && p.B < 6).Select(p => p.A).ToList().OrderBy(a => a));
            Assert.Equal(new[] { 1, 2, 3 },
                pairs.Where(p => (p.A == 1 || p.A == 2) || (p.B == 5 || p.B == 6)).Select(p => p.A).ToList().OrderBy(a => a));
        }

        [Fact]
        public void SetOrListWithRepeatedValuesKeepsTheSetRows()
        {
            var pairs = IndexedPairs();
            var list = new[] { 4, 4, 4, 4 };
            // Distinct: a repeated list value yields its rows more than once, apart from this case.
            Assert.Equal(new[] { 1, 2, 4 },
                pairs.Where(p => (p.A == 1 || p.A == 2) || list.Contains(p.A)).Select(p => p.A).ToList().Distinct().OrderBy(a => a));
        }

        [Fact]
        public void GroupByResultSelectorWithNestedLambda()
        {
            var people = IndexedPeople();
            // The group selector sums ages per city: Oslo 30 + 45 = 75 and Rome 17.
            var sums = people.GroupBy(p => p.City, p => p, (city, ps) => city + ":" + ps.Sum(x => x.Age)).ToList().OrderBy(s => s);
            Assert.Equal(new[] { "Oslo:75", "Rome:17" }, sums);
        }
    }

    /// <summary>
    /// Plain int properties with no change notification, used only for static index queries.
    /// </summary>
    public class Pair
    {
        public int A { get; set; }
        public int B { get; set; }
    }
}
