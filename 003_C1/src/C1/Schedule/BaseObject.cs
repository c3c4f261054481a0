using System;
using System.Drawing;
using System.Xml;
using System.Xml.Linq;

namespace C1.Schedule
{
	/// <summary>
	/// The base of the lookup items an appointment refers to (labels, statuses, categories,
	/// resources and contacts): a text, a menu caption, a color and a brush.
	/// </summary>
	[Serializable]
	public class BaseObject : BasePersistableObject
	{
		private string _text = string.Empty;
		private string _menuCaption = string.Empty;
		private Color _color = Color.Empty;
		private C1Brush _brush;
		[NonSerialized]
		private object _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class.
		/// </summary>
		public BaseObject()
		{
		}

		/// <summary>
		/// Initializes a new instance with the given text.
		/// </summary>
		public BaseObject(string text)
		{
			_text = text ?? string.Empty;
			_menuCaption = _text;
		}

		/// <summary>
		/// Gets or sets the text of the item.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				value = value ?? string.Empty;
				if (_text != value)
				{
					_text = value;
					OnPropertyChanged("Text");
				}
			}
		}

		/// <summary>
		/// Gets or sets the caption shown in menus.
		/// </summary>
		public string MenuCaption
		{
			get { return _menuCaption; }
			set
			{
				value = value ?? string.Empty;
				if (_menuCaption != value)
				{
					_menuCaption = value;
					OnPropertyChanged("MenuCaption");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the item.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color != value)
				{
					_color = value;
					OnPropertyChanged("Color");
				}
			}
		}

		/// <summary>
		/// Gets or sets the brush of the item.
		/// </summary>
		public C1Brush Brush
		{
			get { return _brush; }
			set
			{
				if (!Equals(_brush, value))
				{
					_brush = value;
					OnPropertyChanged("Brush");
				}
			}
		}

		/// <summary>
		/// The collection that holds the item.
		/// </summary>
		internal object Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		/// <summary>
		/// Returns the text of the item.
		/// </summary>
		public override string ToString()
		{
			return _text;
		}

		protected override void OnChanged()
		{
			IChangeListener owner = _owner as IChangeListener;
			if (owner != null)
				owner.OnItemChanged(this);
		}

		protected override void WriteXml(XElement element)
		{
			AddValue(element, "Text", _text);
			AddValue(element, "MenuCaption", _menuCaption);
			if (!_color.IsEmpty)
				AddValue(element, "Color", XmlConvert.ToString(_color.ToArgb()));
			if (_brush != null)
				AddValue(element, "Brush", _brush.ToString());
		}

		protected override void ReadXml(XElement element)
		{
			Text = GetValue(element, "Text");
			MenuCaption = GetValue(element, "MenuCaption");
			string value = GetValue(element, "Color");
			if (value != null)
				Color = Color.FromArgb(XmlConvert.ToInt32(value));
			value = GetValue(element, "Brush");
			if (value != null)
				Brush = C1Brush.Parse(value);
		}
	}

	/// <summary>
	/// Receives the changes of the items of a collection.
	/// </summary>
	internal interface IChangeListener
	{
		void OnItemChanged(BasePersistableObject item);
	}
}
