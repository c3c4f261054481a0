using System.Runtime.CompilerServices;

// The data-source parts built on LiveLinq override its internal members (for example
// PagingView overrides ViewImpl.CreateRowCollection, which returns ViewRowCollection<T>), and the
// tests reach internal helpers, so these assemblies see the internals.
[assembly: InternalsVisibleTo("001_C1Data")]
[assembly: InternalsVisibleTo("C1.WPF.Data")]
[assembly: InternalsVisibleTo("002_C1.Tests")]
