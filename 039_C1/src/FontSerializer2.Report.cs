/*
 * Writes a nested report either in full or by name, and reads it back. A report stored by name is
 * rebuilt from an XML node found through the serializer's XmlNodes list or its FindNode callback.
 */
using System;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.FlexReport;

partial class FontSerializer2
{
	/// <summary>
	/// A null report writes nothing. Otherwise the whole report is written, or only its name,
	/// depending on WriteFullReport.
	/// </summary>
	public static void WriteReport(this C1WriterBase _this, string name, C1FlexReport report)
	{
		if (report == null)
			return;

		// The writer's serializer must be a FontSerializer, or this cast throws.
		FontSerializer serializer = (FontSerializer)_this.Serializer;
		if (serializer.WriteFullReport)
		{
			_this.WriteObject(name, report, false, true);
		}
		else
		{
			_this.WriteObject(name, report.ReportName, false, true, true);
		}
	}

	public static C1FlexReport ReadReport(this C1ReaderBase _this)
	{
		FontSerializer serializer = (FontSerializer)_this.Serializer;
		// The stored object is either a whole report or only its name, depending on
		// WriteFullReport when it was written.
		var obj = _this.ReadObject(null, null);

		var r = obj as C1FlexReport;
		if (r != null)
		{
			r.BasePath = serializer.BasePath;
			return r;
		}

		else
		{
			var reportName = obj as string;
			if (!string.IsNullOrEmpty(reportName))
			{
				XmlNodeWrapperBase reportNode = null;
				if (serializer.XmlNodes != null)
				{
					foreach (XmlNodeWrapperBase s in serializer.XmlNodes)
					{
						// A node whose text equals the name, ignoring case ("Sub1" matches
						// "sub1"), marks the report, and its parent is used as the report's node.
						if (string.Compare(s.GetInnerText(), reportName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							reportNode = s.GetParent();
							break;
						}
					}
				}
				else if (serializer.FindNode != null)
				{
					reportNode = serializer.FindNode(reportName);
				}
				if (reportNode != null)
				{
					r = new C1FlexReport();
					r.BasePath = serializer.BasePath;
					r.DeserializeReport(reportNode, serializer.BasePath, serializer.FormatVersion, serializer.XmlNodes, null);
					return r;
				}
			}
		}
		// Reached when the object is neither a report nor a non-empty name, when no node matches,
		// or when neither XmlNodes nor FindNode is set.
		return null;
	}
}
