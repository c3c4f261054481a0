using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// Represents information about the property of a <see cref="ViewRow"/> object.
	/// </summary>
	public class ViewRowPropertyInfo
	{
		/// <summary>
		/// Public wrapper giving access to one view row property's immediate-update setting.
		/// </summary>
		private readonly ViewRowPropertyDescriptor descriptor;
		private string propertyName;

		internal ViewRowPropertyInfo(ViewRowPropertyDescriptor pd)
		{
			this.descriptor = pd;
			PropertyName = pd.Name;
		}

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		/// <value>The name of the property.</value>
		public string PropertyName
		{
			get { return propertyName; }
			private set
			{
				propertyName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether changes made to a property
		/// are committed immediately.
		/// </summary>
		/// <value>
		///     <c>true</c> if changes made to a property
		/// value should be committed immediately; otherwise, <c>false</c>.
		/// </value>
		public bool ImmediateUpdate
		{
			get
			{
				return this.descriptor.IsVisible;
			}
			// Throws InvalidOperationException when the property is read-only.
			set
			{
				this.descriptor.IsVisible = value;
			}
		}
	}
}
