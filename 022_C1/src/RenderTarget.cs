/*
 * Pairs a GDI+ Graphics with a Bitmap so both travel together as one read-only value.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using IOPath = System.IO.Path;

/// <summary>
/// As a struct, copies share the same Graphics and Bitmap references, and a default instance holds
/// nulls.
/// </summary>
internal struct RenderTarget
{
	private Graphics _g;
	private Bitmap _bmp;

	public RenderTarget(Graphics g, Bitmap bmp)
	{
		_g = g; _bmp = bmp;
	}

	public Graphics Graphics
	{
		get { return _g; }
	}

	public Bitmap Bitmap
	{
		get { return _bmp; }
	} 
}
