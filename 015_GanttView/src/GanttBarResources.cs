/*
 * Holds shared drawing resources for Gantt bars, all built once in the static constructor. The
 * constructor sets the palette, walks the assembly's embedded resources and assigns each to a
 * cursor, legend image or indexed bitmap slot by its trailing file name, then fills the style
 * table that GetBarStyle reads. The dictionary must exist before InitializeBarStyles runs because
 * that method only assigns into it. TintBitmap separately recolours a premultiplied BGRA bitmap in
 * place with a given colour.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.WPF.GanttView;

internal static class GanttBarResources
{
	/// <summary>
	/// Slots 0 to 9, filled from resources named like "Bar3.png".
	/// </summary>
	internal static readonly System.Drawing.Bitmap[] BarBitmaps;

	/// <summary>
	/// Slots 0 to 25, filled from resources named like "Shape07.png".
	/// </summary>
	internal static readonly System.Drawing.Bitmap[] ShapeBitmaps;

	/// <summary>
	/// Index 0 holds General, 1 LegendEveryPage and 2 LegendLastPage.
	/// </summary>
	internal static readonly Image[] LegendImages;

	/// <summary>
	/// Keyed by bar type; filled by InitializeBarStyles and read by GetBarStyle.
	/// </summary>
	internal static Dictionary<BarType, BarStyle> _barStyles;

	internal static Color ColorRed;

	internal static Color ColorCoral;

	internal static Color ColorSlateGray;

	internal static Color ColorSilver;

	internal static Color ColorOrange;

	internal static Color ColorWhiteSmoke;

	internal static Color ColorLemonChiffon;

	internal static Color ColorBlack;

	internal static Color ColorTranslucentTeal;

	internal static Color ColorFrame;

	internal static Color ColorLightGray;

	internal static readonly Cursor AddLinkCursor;

	internal static readonly Cursor ChangePercentCursor;

	internal static readonly Cursor CreateTaskCursor;

	internal static readonly Cursor MoveTaskCursor;

	internal static readonly Cursor SplitTaskCursor;

	internal static readonly Cursor StretchLeftCursor;

	internal static readonly Cursor StretchRightCursor;

	internal static readonly Cursor TaskMovingCursor;

	internal static readonly int DefaultDisplayDepth;

	static GanttBarResources()
	{
		BarBitmaps = new System.Drawing.Bitmap[10];
		ShapeBitmaps = new System.Drawing.Bitmap[26];
		LegendImages = new Image[3];
		ColorRed = Colors.Red;
		ColorCoral = Color.FromRgb(240, 106, 106);
		ColorSlateGray = Color.FromRgb(160, 160, 180);
		ColorSilver = Colors.Silver;
		ColorOrange = Colors.Orange;
		ColorWhiteSmoke = Colors.WhiteSmoke;
		ColorLemonChiffon = Colors.LemonChiffon;
		ColorBlack = Colors.Black;
		ColorTranslucentTeal = Color.FromArgb(160, 186, 221, 233);
		ColorFrame = Colors.Black;
		ColorLightGray = Color.FromArgb(255, 220, 220, 220);
		Assembly assembly = Assembly.GetExecutingAssembly();
		foreach (string resourceName in assembly.GetManifestResourceNames())
		{
			// Finds the second-to-last dot so "Ns.Folder.AddLink.cur" yields "AddLink.cur"; with
			// one or no dot the whole name is kept.
			int dot = resourceName.LastIndexOf('.');
			if (dot > 0)
			{
				dot = resourceName.LastIndexOf('.', dot - 1);
			}
			string fileName = resourceName.Substring(dot + 1);
			switch (fileName)
			{
			case "AddLink.cur":
				AddLinkCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				// Each matched name skips the Bar and Shape checks below.
				continue;
			case "ChangePercent.cur":
				ChangePercentCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "CreateTask.cur":
				CreateTaskCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "MoveTask.cur":
				MoveTaskCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "SplitTask.cur":
				SplitTaskCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "StretchLeft.cur":
				StretchLeftCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "StretchRight.cur":
				StretchRightCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "TaskMoving.cur":
				TaskMovingCursor = new Cursor(assembly.GetManifestResourceStream(resourceName));
				continue;
			case "General.png":
				LegendImages[0] = LoadImage(assembly, resourceName);
				continue;
			case "LegendEveryPage.png":
				LegendImages[1] = LoadImage(assembly, resourceName);
				continue;
			case "LegendLastPage.png":
				LegendImages[2] = LoadImage(assembly, resourceName);
				continue;
			}
			// The length test pins the pattern: "Bar" plus one digit plus ".png", so the single
			// digit is the slot index.
			if (fileName.Length == 8 && fileName.StartsWith("Bar"))
			{
				BarBitmaps[int.Parse(fileName.Substring(3, 1))] = new System.Drawing.Bitmap(assembly.GetManifestResourceStream(resourceName));
			}
			else if (fileName.Length == 11 && fileName.StartsWith("Shape"))
			{
				// "Shape" plus two digits plus ".png", so "Shape07.png" fills slot 7.
				ShapeBitmaps[int.Parse(fileName.Substring(5, 2))] = new System.Drawing.Bitmap(assembly.GetManifestResourceStream(resourceName));
			}
		}
		DefaultDisplayDepth = 5;
		_barStyles = new Dictionary<BarType, BarStyle>();
		InitializeBarStyles();
	}

	private static Image LoadImage(Assembly assembly, string resourceName)
	{
		Image image = new Image();
		BitmapImage source = new BitmapImage();
		source.BeginInit();
		// The stream must be set between BeginInit and EndInit for the image to load from it.
		source.StreamSource = assembly.GetManifestResourceStream(resourceName);
		source.EndInit();
		image.Source = source;
		return image;
	}

	internal static void InitializeBarStyles()
	{
		// Undefined gets a plain default style so lookups for it still find an entry.
		_barStyles[BarType.Undefined] = new BarStyle();
		_barStyles[BarType.AutoTask] = new BarStyle
		{
			BarType = BarType.AutoTask,
			BarShape = BarShape.ThickBar,
			BarColor = Color.FromRgb(64, 135, 220),
			RightText1_ID = -13
		};
		_barStyles[BarType.ManualTask] = new BarStyle
		{
			BarType = BarType.ManualTask,
			BarShape = BarShape.ThickBar,
			BarColor = Color.FromRgb(25, 200, 209),
			StartShape = 21,
			EndShape = 22,
			RightText1_ID = -13
		};
		_barStyles[BarType.GroupTask] = new BarStyle
		{
			BarType = BarType.GroupTask,
			BarShape = BarShape.MiddleBar,
			StartShape = 17,
			EndShape = 17,
			RightText1_ID = -1
		};
		_barStyles[BarType.SummaryTask] = new BarStyle
		{
			BarType = BarType.SummaryTask,
			BarShape = BarShape.TopBar,
			StartShape = 2,
			EndShape = 2
		};
		_barStyles[BarType.ProjectSummary] = new BarStyle
		{
			BarType = BarType.ProjectSummary,
			BarShape = BarShape.TopBar,
			BarColor = Color.FromRgb(128, 128, 128),
			StartShape = 2,
			StartColor = Color.FromRgb(128, 128, 128),
			EndShape = 2,
			EndColor = Color.FromRgb(128, 128, 128)
		};
		_barStyles[BarType.Milestone] = new BarStyle
		{
			BarType = BarType.Milestone,
			EndShape = 3,
			RightText1_ID = -7
		};
		_barStyles[BarType.Deadline] = new BarStyle
		{
			BarType = BarType.Deadline,
			StartShape = 12,
			StartColor = Color.FromRgb(0, 128, 0)
		};
		_barStyles[BarType.DurationOnly] = new BarStyle
		{
			BarType = BarType.DurationOnly,
			BarShape = BarShape.ThickBar,
			BarColor = Color.FromRgb(185, 220, 230),
			StartShape = 23,
			StartColor = Colors.White,
			EndShape = 24,
			EndColor = Colors.White
		};
		_barStyles[BarType.InactiveDurationOnly] = new BarStyle
		{
			BarType = BarType.InactiveDurationOnly,
			BarShape = BarShape.ThickBar,
			BarColor = Color.FromRgb(217, 235, 255),
			StartShape = 23,
			StartColor = Colors.White,
			EndShape = 24,
			EndColor = Colors.White
		};
		_barStyles[BarType.DurationOnlyMilestone] = new BarStyle
		{
			BarType = BarType.DurationOnlyMilestone,
			EndShape = 3,
			EndColor = Colors.LightGray
		};
		_barStyles[BarType.StartOnly] = new BarStyle
		{
			BarType = BarType.StartOnly,
			StartShape = 21
		};
		_barStyles[BarType.FinishOnly] = new BarStyle
		{
			BarType = BarType.FinishOnly,
			EndShape = 22
		};
		_barStyles[BarType.Progress] = new BarStyle
		{
			BarType = BarType.Progress,
			BarShape = BarShape.MiddleBar,
			BarColor = Color.FromRgb(63, 63, 63)
		};
		_barStyles[BarType.SummaryProgress] = new BarStyle
		{
			BarType = BarType.SummaryProgress,
			BarShape = BarShape.MiddleBar,
			BarColor = Colors.Pink
		};
		_barStyles[BarType.InactiveTask] = new BarStyle
		{
			BarType = BarType.InactiveTask,
			BarShape = BarShape.Frame,
			BarColor = Color.FromRgb(217, 235, 255),
			RightText1_ID = -13
		};
		_barStyles[BarType.InactiveSummary] = new BarStyle
		{
			BarType = BarType.InactiveSummary,
			BarShape = BarShape.HalfFrame,
			StartShape = 2,
			EndShape = 2
		};
		_barStyles[BarType.InactiveMilestone] = new BarStyle
		{
			BarType = BarType.InactiveMilestone,
			EndShape = 25,
			RightText1_ID = -7
		};
	}

	/// <summary>
	/// Uses the dictionary indexer, so a bar type without an entry throws KeyNotFoundException.
	/// </summary>
	internal static BarStyle GetBarStyle(BarType barType)
	{
		return _barStyles[barType];
	}

	internal static void TintBitmap(ref WriteableBitmap bitmap, Color color)
	{
		if (bitmap == null)
		{
			// A null input gets a blank 66 by 11 Pbgra32 bitmap at 96 dpi and is returned
			// untinted.
			bitmap = new WriteableBitmap(66, 11, 96.0, 96.0, PixelFormats.Pbgra32, null);
			return;
		}
		// Bytes per pixel times width; for 32 bits per pixel and width 66 that is 4 times 66, or
		// 264.
		int stride = (bitmap.Format.BitsPerPixel + 7) / 8 * bitmap.PixelWidth;
		byte[] pixels = new byte[bitmap.PixelHeight * stride];
		bitmap.CopyPixels(pixels, stride, 0);
		// Steps four bytes at a time, reading each pixel in blue, green, red, alpha order.
		for (int i = 0; i < pixels.Length; i += 4)
		{
			Color pixel = Color.FromArgb(pixels[i + 3], pixels[i + 2], pixels[i + 1], pixels[i]);
			// Fully transparent pixels and opaque white pixels are left as they are, so only the
			// drawn, non-white parts take the tint.
			if (pixels[i + 3] != 0 && !pixel.Equals(Colors.White))
			{
				pixels[i] = color.B;
				pixels[i + 1] = color.G;
				pixels[i + 2] = color.R;
				// The new alpha is the old alpha scaled by the tint alpha, so tint 255 with old
				// alpha 200 gives 200, and tint 100 with old alpha 200 gives 78.
				pixels[i + 3] = (byte)(color.A * pixels[i + 3] / 255);
			}
		}
		// Writes the whole buffer back over the full bitmap area, which changes the caller's
		// bitmap in place.
		bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), pixels, stride, 0);
	}
}
