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
		// Shrinks the rectangle by about one unit on every side, so a 100-wide annotation yields a
		// 98-wide outline before halving to a radius of 49.
		bounds.Inflate(-1.000306f, -1.000306f);
		writer.hjk(this.gdk, true);
		// The same alpha test picks B (fill and stroke) or S (stroke only) at the end; keep both
		// checks in step.
		if (this.jwt.A != 0)
		{
			writer.hjk(this.jwt, false);
		}
		// The width operator is emitted only above 1, so smaller widths fall back to the stream's
		// current width.
		if (this.kyj > 1)
		{
			writer.hjk("{0} w\r\n", new object[]
			{
				this.kyj
			});
		}
		if (this.jwp != 100f)
		{
			writer.hjk("/R0 gs\r\n", Array.Empty<object>());
		}
		float centerX = (bounds.Left + bounds.Right) / 2f;
		float centerY = (bounds.Top + bounds.Bottom) / 2f;
		float radiusX = (bounds.Right - bounds.Left) / 2f;
		float radiusY = (bounds.Bottom - bounds.Top) / 2f;
		// Start at the rightmost point; the four curves go quarter by quarter and end back here.
		writer.hjk("{0} {1} m\r\n", new object[]
		{
			writer.kpq((double)(centerX + radiusX)),
			writer.kpq((double)centerY)
		});
		// 0.5523 is the usual control-point ratio for approximating a quarter ellipse with one
		// cubic Bézier.
		CircleShape.AppendCurve(writer, (double)(centerX + radiusX), (double)(centerY + radiusY * 0.5523f), (double)(centerX + radiusX * 0.5523f), (double)(centerY + radiusY), (double)centerX, (double)(centerY + radiusY));
		CircleShape.AppendCurve(writer, (double)(centerX - radiusX * 0.5523f), (double)(centerY + radiusY), (double)(centerX - radiusX), (double)(centerY + radiusY * 0.5523f), (double)(centerX - radiusX), (double)centerY);
		CircleShape.AppendCurve(writer, (double)(centerX - radiusX), (double)(centerY - radiusY * 0.5523f), (double)(centerX - radiusX * 0.5523f), (double)(centerY - radiusY), (double)centerX, (double)(centerY - radiusY));
		CircleShape.AppendCurve(writer, (double)(centerX + radiusX * 0.5523f), (double)(centerY - radiusY), (double)(centerX + radiusX), (double)(centerY - radiusY * 0.5523f), (double)(centerX + radiusX), (double)centerY);
		writer.hjk("h\r\n", Array.Empty<object>());
		if (this.jwt.A != 0)
		{
			writer.hjk("B\r\n\r\n", Array.Empty<object>());
			return;
		}
		writer.hjk("S\r\n\r\n", Array.Empty<object>());
	}

	private static void AppendCurve(PdfWriter writer, double x1, double y1, double x2, double y2, double x3, double y3)
	{
		writer.hjk("{0} {1} {2} {3} {4} {5} c\r\n", new object[]
		{
			writer.kpq(x1),
			writer.kpq(y1),
			writer.kpq(x2),
			writer.kpq(y2),
			writer.kpq(x3),
			writer.kpq(y3)
		});
	}
}
