// Stand-in for the data grid (outside code): the summaries part overrides the rows' and presenters'
// protected internal hooks, so it sees this assembly's internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("008_C1WPFDataGridSummaries")]
