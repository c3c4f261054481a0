/*
 * Writes a circle or ellipse annotation as PDF path operators: colors, line width and an optional
 * graphics state come first, then the ellipse inside the annotation bounds is traced with one move
 * and four cubic Bézier segments, closed, and stroked or filled.
 */
using System;
using System.Drawing;
using System.Windows;
using C1.WPF.Pdf;

internal class CircleShape : PdfShape
{
	public CircleShape()
	{
	}

	internal override string ElementName
	{
		get
		{
			return "Circle";
		}
	}

	internal override string ElementLabel
	{
		get
		{
			return this.ElementName;
		}
	}

	internal override void WriteElement(PdfWriter writer, MarkupAnnotation annotation)
	{
		RectangleF bounds = annotation.Bounds;
		// Negative amounts shrink the rectangle by that much on every side.
		bounds.Inflate(-1.000306f, -1.000306f);
		writer.WriteColor(this.Color, true);
		if (this.FillColor.A != 0)
		{
			writer.WriteColor(this.FillColor, false);
		}
		// Widths of 1 or less write no w operator, so the current line width stays in effect.
		if (this.LineWidth > 1)
		{
			writer.Write("{0} w\r\n", new object[]
			{
				this.LineWidth
			});
		}
		if (this.Opacity != 100f)
		{
			writer.Write("/R0 gs\r\n", Array.Empty<object>());
		}
		// For bounds with x from 10 to 30 and y from 20 to 60, the center is (20, 40), the radii
		// are 10 and 20, and the path starts at (30, 40).
		float centerX = (bounds.Left + bounds.Right) / 2f;
		float centerY = (bounds.Top + bounds.Bottom) / 2f;
		float radiusX = (bounds.Right - bounds.Left) / 2f;
		float radiusY = (bounds.Bottom - bounds.Top) / 2f;
		writer.Write("{0} {1} m\r\n", new object[]
		{
			writer.FormatNumber(centerX + radiusX),
			writer.FormatNumber(centerY)
		});
		// Each call adds one quarter of the ellipse, and 0.5523 is the usual control-point factor
		// for a quarter-circle Bézier; in the example, this segment ends at (20, 60) via controls
		// (30, 51.046) and (25.523, 60).
		CircleShape.AppendCurve(writer, centerX + radiusX, centerY + radiusY * 0.5523f, centerX + radiusX * 0.5523f, centerY + radiusY, centerX, centerY + radiusY);
		CircleShape.AppendCurve(writer, centerX - radiusX * 0.5523f, centerY + radiusY, centerX - radiusX, centerY + radiusY * 0.5523f, centerX - radiusX, centerY);
		CircleShape.AppendCurve(writer, centerX - radiusX, centerY - radiusY * 0.5523f, centerX - radiusX * 0.5523f, centerY - radiusY, centerX, centerY - radiusY);
		CircleShape.AppendCurve(writer, centerX + radiusX * 0.5523f, centerY - radiusY, centerX + radiusX, centerY - radiusY * 0.5523f, centerX + radiusX, centerY);
		writer.Write("h\r\n", Array.Empty<object>());
		// The same alpha test picks B (fill and stroke) when the fill color is visible, and S
		// (stroke only) otherwise.
		if (this.FillColor.A != 0)
		{
			writer.Write("B\r\n\r\n", Array.Empty<object>());
			return;
		}
		writer.Write("S\r\n\r\n", Array.Empty<object>());
	}

	private static void AppendCurve(PdfWriter writer, double x1, double y1, double x2, double y2, double x3, double y3)
	{
		writer.Write("{0} {1} {2} {3} {4} {5} c\r\n", new object[]
		{
			writer.FormatNumber(x1),
			writer.FormatNumber(y1),
			writer.FormatNumber(x2),
			writer.FormatNumber(y2),
			writer.FormatNumber(x3),
			writer.FormatNumber(y3)
		});
	}
}
