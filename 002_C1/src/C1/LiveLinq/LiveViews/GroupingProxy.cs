using System.Collections.ObjectModel;
using System.ComponentModel;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// The groups of a view as data binding reads them: those of the view's row collection,
	/// grouped by the group descriptions it is given.
	/// </summary>
	internal sealed class GroupingProxy<T>
	{
		private readonly View<T> _view;
		private readonly ObservableCollection<GroupDescription> _groupDescriptions;

		public GroupingProxy(View<T> view, ObservableCollection<GroupDescription> groupDescriptions)
		{
			_view = view;
			_groupDescriptions = groupDescriptions;
		}

		/// <summary>
		/// The groups, or null when the view is not grouped.
		/// </summary>
		public ReadOnlyObservableCollection<object> GroupDescriptions
		{
			get { return _groupDescriptions.Count == 0 ? null : _view.TypedRows.Groups; }
		}
	}
}
