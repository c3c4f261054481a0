using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Xunit;

// The global caches are per context type and process-wide; tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C1Data001.Tests
{
    public class Product : INotifyPropertyChanged
    {
        string _name;

        public string Name { get { return _name; } set { _name = value; OnChanged("Name"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnChanged(string name)
        {
            var h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A context as an application hands one to the data source: entity sets as list properties
    /// and a SaveChanges method.
    /// </summary>
    public class Shop
    {
        public Shop(int count)
        {
            Products = new ObservableCollection<Product>(Enumerable.Range(0, count).Select(i => new Product { Name = "p" + i }));
        }

        public Shop() : this(0) { }

        public ObservableCollection<Product> Products { get; private set; }

        public int Saves;
        public Exception SaveError;

        public void SaveChanges()
        {
            if (SaveError != null)
                throw SaveError;
            Saves++;
        }
    }

    public class OtherShop : Shop { }

    /// <summary>
    /// A synchronization context that queues what is posted to it until the test runs it.
    /// </summary>
    class QueueContext : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add(() => d(state));
        }

        public void RunUntil(Func<bool> condition)
        {
            Action next;
            while (!condition())
            {
                Assert.True(_queue.TryTake(out next, 5000), "nothing was posted");
                next();
            }
        }
    }
}
