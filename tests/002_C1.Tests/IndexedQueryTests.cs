using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Collections;
using Xunit;

namespace LiveLinq002.Tests
{
    /// <summary>Queries over indexed collections: joins, ordering, grouping and range filters.</summary>
    public class IndexedQueryTests
    {
        static IndexedCollection<Person> IndexedPeople()
        {
            var people = new IndexedCollection<Person>();
            foreach (var p in LiveViewTests.People()) people.Add(p);
            return people;
        }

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

            var pairs = people.Join(cities, p => p.City, c => c.Name, (p, c) => p.Name).ToList();
            Assert.Equal(new[] { "Bob" }, pairs);
        }

        [Fact]
        public void OrderByUsesIndexOrder()
        {
            var people = IndexedPeople();
            people.Indexes.Add(p => p.Age);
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

            Assert.Equal(new[] { "Ann", "Cid" },
                people.Where(p => p.Age >= 18).Select(p => p.Name).ToList().OrderBy(n => n));
            Assert.Equal(new[] { "Cid" },
                people.Where(p => p.City == "Oslo" && p.Age > 30).Select(p => p.Name).ToList());
            Assert.Equal(new[] { "Bob", "Cid" },
                people.Where(p => p.City == "Rome" || p.Age > 40).Select(p => p.Name).ToList().OrderBy(n => n));
        }
    }
}
