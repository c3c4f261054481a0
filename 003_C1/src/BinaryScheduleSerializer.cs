/*
 * Writes a schedule as a sequence of binary-formatted arrays and reads them back in the same
 * order: labels, resources, statuses, contacts, categories, an owner array only when it is
 * non-empty, then appointments. The base class fills the protected lists before WriteStreamData
 * runs and uses them after ReadStreamData returns. On reading, a nested binder redirects type
 * lookups to the executing assembly and rejects any resolved type outside an allowed set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;
using C1.Schedule;

internal class BinaryScheduleSerializer : ScheduleSerializerBase
{
	public BinaryScheduleSerializer(C1ScheduleStorage scheduleStorage) : base(scheduleStorage)
	{
	}
	protected override void WriteStreamData(Stream stream) 
	{
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
		formatter.Serialize(stream, labels.ToArray());
		formatter.Serialize(stream, resources.ToArray());
		formatter.Serialize(stream, statuses.ToArray());
		formatter.Serialize(stream, contacts.ToArray());
		formatter.Serialize(stream, categories.ToArray());
		// The owner array is optional in the stream, so an empty owner list produces no entry at
		// all. The reader tells the two layouts apart by the type of the sixth object.
		if (ownerContacts.Count > 0)
			formatter.Serialize(stream, ownerContacts.ToArray());
		// appointments is only an IList, so it is copied into an array to give the reader a plain
		// Appointment[].
		Appointment[] apps = new Appointment[appointments.Count];
		appointments.CopyTo(apps, 0);
		formatter.Serialize(stream, apps);
	}
	protected override void ReadStreamData(Stream stream)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.Binder = new ScheduleTypeBinder();// To avoid old assembly name problem
		// Each cast must match the write order; a stream in any other order fails with
		// InvalidCastException.
		labels.AddRange((Label[])formatter.Deserialize(stream));
		resources.AddRange((Resource[])formatter.Deserialize(stream));
		statuses.AddRange((Status[])formatter.Deserialize(stream));
		contacts.AddRange((Contact[])formatter.Deserialize(stream));
		categories.AddRange((Category[])formatter.Deserialize(stream));
		// For a file saved without owners, this object is already the Appointment[] and the owner
		// branch is skipped.
		object obj = formatter.Deserialize(stream);
		if (obj is Contact[])
		{
			ownerContacts.AddRange((Contact[]) obj);
			obj = formatter.Deserialize(stream);
		}
		((List<Appointment>)appointments).AddRange((Appointment[])obj);
		// The List cast above relies on the base class assigning a new List<Appointment> before
		// this runs. An exception or occurrence whose recurrence pattern cannot be found is set to
		// NotRecurring.
		foreach (Appointment ap in appointments)
		{
			ap.EndEdit();
			if (ap.RecurrenceState == RecurrenceStateEnum.Exception ||
				ap.RecurrenceState == RecurrenceStateEnum.Occurrence)
			{
				if (ap.GetRecurrencePattern() == null)
					ap.RecurrenceState = RecurrenceStateEnum.NotRecurring;
			}
		}
	}

	private sealed class ScheduleTypeBinder : SerializationBinder
	{
		/// <summary>
		/// Matching against these names is by substring, so a full display name that contains one
		/// of them also matches.
		/// </summary>
		static public string[] KnownAssemblyNames = new[] {
			"C1.Win.C1Schedule",
			"C1.Win.Schedule",
			"C1.WPF.Schedule",
			"C1.Web.UI.Controls",
			"C1.WPF.C1Schedule",
			"C1.Web.C1Schedule",
			"C1.ScheduleCore",
			"C1.Win.ScheduleCore",
			"C1.WPF.ScheduleCore",
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = null;
			// A recorded assembly name that contains the executing assembly's simple name, or any
			// known name, is replaced with the executing assembly's full name.
			AssemblyName asmName = Assembly.GetExecutingAssembly().GetName();
			// Return executing assembly type
			if (assemblyName.Contains(asmName.Name))
				assemblyName = Assembly.GetExecutingAssembly().FullName;
			else
			{
				foreach (string shortName in KnownAssemblyNames)
				{
					if (assemblyName.Contains(shortName))
					{
						assemblyName = Assembly.GetExecutingAssembly().FullName;
						break;
					}
				}
			}
			if (typeName.Contains("C1.C1Schedule"))
				typeName = typeName.Replace("C1.C1Schedule", "C1.Schedule");
			
			if (typeName.EndsWith("C1Brush"))
				type = C1BrushFactory.C1BrushType;
			else if (typeName.Contains("System.Collections.Generic.List"))
			{
				// Every recorded generic List is resolved as a list of Appointment, whatever its
				// element type.
				typeName = "System.Collections.Generic.List`1[[C1.Schedule.Appointment]]";
				type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			}
			else
				type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			
			// Fallback lookup in the named assembly; Assembly.Load throws if that assembly cannot
			// be found.
			if (type == null)
				type = Assembly.Load(assemblyName).GetType(typeName);
			if (type == null || !IsAllowedType(type))
				throw new SerializationException("Unexpected type in schedule data: " + typeName);
			return type;
		}

		/// <summary>
		/// Arrays and closed generics pass only if their element or argument types pass and the
		/// generic definition passes. For example, Dictionary&lt;string, Guid&gt; is accepted
		/// because string, Guid and the core-library System.Collections.Generic definition are all
		/// allowed.
		/// </summary>
		private static bool IsAllowedType(Type t)
		{
			if (t.IsArray)
				return IsAllowedType(t.GetElementType());
			if (t.IsGenericType && !t.IsGenericTypeDefinition)
			{
				foreach (Type arg in t.GetGenericArguments())
					if (!IsAllowedType(arg))
						return false;
				t = t.GetGenericTypeDefinition();
			}
			if (t.Assembly == Assembly.GetExecutingAssembly() || t.Assembly == C1BrushFactory.C1BrushType.Assembly)
				return true;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
				|| t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(DateTimeOffset) || t == typeof(Nullable<>)
				|| t == typeof(System.Drawing.Color))
				return true;
			return t.Assembly == typeof(object).Assembly && t.Namespace == "System.Collections.Generic";
		}
	}
}
