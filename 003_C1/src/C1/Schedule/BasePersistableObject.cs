using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace C1.Schedule
{
	/// <summary>
	/// The base of every object the schedule stores: it has an id, an index for bound data,
	/// batched editing and its XML form.
	/// </summary>
	[Serializable]
	public abstract class BasePersistableObject : INotifyPropertyChanged
	{
		private Guid _id = Guid.NewGuid();
		private int _index = -1;
		[NonSerialized]
		private int _editLevel;
		[NonSerialized]
		private bool _changed;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the unique id of the object.
		/// </summary>
		public Guid Id
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Gets or sets the integer key of the object in a bound data source; -1 when there is none.
		/// </summary>
		public int Index
		{
			get { return _index; }
			set
			{
				if (_index != value)
				{
					_index = value;
					OnPropertyChanged("Index");
				}
			}
		}

		/// <summary>
		/// Starts a batch of changes; the change is reported once, at the matching <see cref="EndEdit"/>.
		/// </summary>
		public void BeginEdit()
		{
			_editLevel++;
		}

		/// <summary>
		/// Ends a batch of changes and reports them when this is the outermost batch.
		/// </summary>
		public void EndEdit()
		{
			if (_editLevel > 0)
				_editLevel--;
			if (_editLevel == 0 && _changed)
			{
				_changed = false;
				OnChanged();
			}
		}

		/// <summary>
		/// Gets a value indicating whether a batch of changes is open.
		/// </summary>
		protected bool IsEditing
		{
			get { return _editLevel > 0; }
		}

		/// <summary>
		/// Raises <see cref="PropertyChanged"/> and reports the change now, or at the end of the
		/// open batch.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			if (_editLevel > 0)
				_changed = true;
			else
				OnChanged();
		}

		/// <summary>
		/// Called when the object has changed outside of an edit batch.
		/// </summary>
		protected virtual void OnChanged()
		{
		}

		/// <summary>
		/// Returns the text with characters that XML and iCalendar lines cannot hold left out;
		/// null gives an empty string.
		/// </summary>
		public static string GetValidString(string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c != '\r' && c != '\n' && XmlConvert.IsXmlChar(c))
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes the object as one XML element.
		/// </summary>
		public void ToXml(XmlWriter writer)
		{
			ToXElement().WriteTo(writer);
		}

		/// <summary>
		/// Reads the object from the XML element the reader is on, as written by <see cref="ToXml"/>.
		/// </summary>
		public void FromXml(XmlReader reader)
		{
			FromXElement(XElement.Load(reader));
		}

		internal XElement ToXElement()
		{
			XElement element = new XElement(GetType().Name,
				new XAttribute("Id", _id.ToString()),
				new XAttribute("Index", XmlConvert.ToString(_index)));
			WriteXml(element);
			return element;
		}

		internal void FromXElement(XElement element)
		{
			BeginEdit();
			try
			{
				XAttribute attr = element.Attribute("Id");
				if (attr != null)
					Id = new Guid(attr.Value);
				attr = element.Attribute("Index");
				if (attr != null)
					Index = XmlConvert.ToInt32(attr.Value);
				ReadXml(element);
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Adds the object's own values to its XML element.
		/// </summary>
		protected abstract void WriteXml(XElement element);

		/// <summary>
		/// Reads the object's own values from its XML element.
		/// </summary>
		protected abstract void ReadXml(XElement element);

		/// <summary>
		/// Returns the text of the named child element, or null when there is none.
		/// </summary>
		protected static string GetValue(XElement element, string name)
		{
			XElement child = element.Element(name);
			return child == null ? null : child.Value;
		}

		/// <summary>
		/// Adds a child element holding the value; a null value is left out.
		/// </summary>
		protected static void AddValue(XElement element, string name, string value)
		{
			if (value == null)
				return;
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (XmlConvert.IsXmlChar(c))
					sb.Append(c);
			}
			element.Add(new XElement(name, sb.ToString()));
		}
	}
}
