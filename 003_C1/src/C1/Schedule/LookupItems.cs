using System;
using System.Xml.Linq;

namespace C1.Schedule
{
	/// <summary>
	/// A category an appointment can belong to.
	/// </summary>
	[Serializable]
	public class Category : BaseObject
	{
		/// <summary>Initializes a new instance of the <see cref="Category"/> class.</summary>
		public Category() { }
		/// <summary>Initializes a new instance with the given text.</summary>
		public Category(string text) : base(text) { }
	}

	/// <summary>
	/// A label (colored mark) of an appointment.
	/// </summary>
	[Serializable]
	public class Label : BaseObject
	{
		/// <summary>Initializes a new instance of the <see cref="Label"/> class.</summary>
		public Label() { }
		/// <summary>Initializes a new instance with the given text.</summary>
		public Label(string text) : base(text) { }
	}

	/// <summary>
	/// A resource (room, device, ...) an appointment uses.
	/// </summary>
	[Serializable]
	public class Resource : BaseObject
	{
		/// <summary>Initializes a new instance of the <see cref="Resource"/> class.</summary>
		public Resource() { }
		/// <summary>Initializes a new instance with the given text.</summary>
		public Resource(string text) : base(text) { }
	}

	/// <summary>
	/// A contact an appointment is linked to, or its owner.
	/// </summary>
	[Serializable]
	public class Contact : BaseObject
	{
		/// <summary>Initializes a new instance of the <see cref="Contact"/> class.</summary>
		public Contact() { }
		/// <summary>Initializes a new instance with the given text.</summary>
		public Contact(string text) : base(text) { }
	}

	/// <summary>
	/// A busy status (free, busy, ...) of an appointment.
	/// </summary>
	[Serializable]
	public class Status : BaseObject
	{
		private StatusTypeEnum _statusType = StatusTypeEnum.Custom;

		/// <summary>Initializes a new instance of the <see cref="Status"/> class.</summary>
		public Status() { }

		/// <summary>Initializes a new instance of the given kind with the given text.</summary>
		public Status(StatusTypeEnum statusType, string text) : base(text)
		{
			_statusType = statusType;
		}

		/// <summary>
		/// Gets or sets the kind of the status.
		/// </summary>
		public StatusTypeEnum StatusType
		{
			get { return _statusType; }
			set
			{
				if (_statusType != value)
				{
					_statusType = value;
					OnPropertyChanged("StatusType");
				}
			}
		}

		protected override void WriteXml(XElement element)
		{
			base.WriteXml(element);
			AddValue(element, "StatusType", _statusType.ToString());
		}

		protected override void ReadXml(XElement element)
		{
			base.ReadXml(element);
			string value = GetValue(element, "StatusType");
			if (value != null)
				StatusType = (StatusTypeEnum)Enum.Parse(typeof(StatusTypeEnum), value);
		}
	}
}
