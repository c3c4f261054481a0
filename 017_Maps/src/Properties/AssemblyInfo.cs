using System.Runtime.CompilerServices;

// The tests read GeoJSON into the internal typed objects and ask tile sources for tile addresses.
[assembly: InternalsVisibleTo("017_Maps.Tests")]
