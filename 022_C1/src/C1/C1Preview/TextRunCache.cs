using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using C1.C1Preview;

namespace C1.C1Preview
{
	internal class TextRunCache : List<TextRun2>, IDisposable
	{
		public const int MaxCachedItems = 200;

		/// <summary>
		/// Each thread gets its own cache, so no locking is needed. Instance creates it lazily on
		/// each thread.
		/// </summary>
		[ThreadStatic]
		private static TextRunCache _instance;

		#region ** object model
		~TextRunCache()
		{
			Dispose();
		}

		public void Dispose()
		{
			// dispose of the actual info objects
			for (int i = 0; i < Count; i++)
			{
				this[i].Dispose();
			}

			// clean up
			GC.SuppressFinalize(this);
		}

		public static TextRun2 GetOrCreate(Font font, string text, byte textEncoding,
			float textWidth, TextPositionEnum textAlignment, bool underlineText, float clientWidth, float clientHeight, bool isStackingPage)
		{
			// fix width to 1/100 inch to improve cache performance 
			textWidth = Utils.GetClientToPreviewScaleWidth(textWidth);

			// calculate FontStyle with underline
			FontStyle fontStyle = underlineText ? font.Style | FontStyle.Underline : font.Style;

			// calculate hash code
			int hashCode = TextRun2.GetTextRenderInfoHashCode(textAlignment, textWidth, text,
				font.Size, fontStyle, font.Unit, textEncoding, font.GdiVerticalFont, clientWidth, clientHeight, isStackingPage);

			// look for the info in the collection
			foreach (TextRun2 info in Instance)
			{
				// The hash is a cheap first filter. Every field is then compared, so a hash
				// collision never returns the wrong layout.
				if (info.HashCode == hashCode
					&& info.TextAlignment == textAlignment
					&& info.TextWidth == textWidth
					&& info.Text == text
					&& info.FontSize == font.Size
					&& info.FontStyle == fontStyle
					&& info.FontUnit == font.Unit
					&& info.FontEncoding == textEncoding
					&& info.IsVertical == font.GdiVerticalFont
					&& info.ClientWidth == clientWidth
					&& info.ClientHeight == clientHeight
					&& info.IsStackingPage == isStackingPage)
				{
					info.AddReference();
					return info;
				}
			}

			// not there - create a new one
			// before we create the new one, delete some unused objects from the cache
			for (int i = 0; MaxCachedItems < Instance.Count && i < Instance.Count; )
			{
				//If TextRun2 isn't using by any thread, 
				//it references 0 and it must be Disposed
				if (Instance[i].References == 0)
				{
					// Only runs with zero references are removed, and only while Count exceeds
					// MaxCachedItems. If every run is still referenced, the cache stays above the
					// limit.
					Instance[i].Dispose();
					Instance.RemoveAt(i);
					// RemoveAt shifts the next entry into index i, so i is not advanced here.
					continue;
				}
				i++;
			}

			TextRun2 ret =
				new TextRun2(font, text, textEncoding, textWidth, textAlignment, underlineText, clientWidth, clientHeight, isStackingPage);
			Instance.Add(ret);
			// A new run starts with one reference for the caller, the same as a reused one.
			ret.AddReference();
			return ret;
		}

		public static TextRunCache Instance
		{
			get
			{
				if (_instance == null)
					_instance = new TextRunCache();
				return _instance;
			}
		}
		#endregion // ** object model
	}

}
