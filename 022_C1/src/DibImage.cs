using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;

#region ImageInfo
//
// Bitmap or DIB file
//
internal class DibImage
{
	//
	// local attributes
	//
	internal DibHeader header;

	int _nBiOffset;
	int _nBiSize;
	int _nBitsOffset;
	int _nBitsSize;

	byte[] _byBuf;

	[DllImport("GDI32.DLL")]
	static extern IntPtr DeleteObject(IntPtr hObject);
	
	[DllImport("GDI32.DLL")]
	static extern IntPtr CreateDIBitmap(IntPtr hDC, DibHeader Header, Int32 fdwInit, byte[] pbInitData, DibHeader pbmi, Int32 fuUsage);



	//
	internal DibImage(BinaryReader br, byte[] byBuf, int nBiOffset, int nBiSize, int nBitsOffset, int nBitsSize)
	{
		// The caller's offsets count from the start of the file, while the buffer begins after two
		// Int32 size fields, so 8 bytes are taken off each.
		this._nBiOffset = nBiOffset - 8;	// RTF offset is base from begining of file, 
		this._nBiSize = nBiSize;			// and BitmapInfo is located at [item-size][bitmap] (8==2 Int32 for this structure)
		this._nBitsOffset = nBitsOffset - 8;
		this._nBitsSize = nBitsSize;	


		//
		// position caller reader ahead
		//
		br.BaseStream.Position = _nBiOffset;

		//
		// store as struct access
		//
		header = new DibHeader(br);
		this._byBuf = byBuf;
	}


	//
	internal bool IsSupported
	{
		get
		{
			if ((header == null) || (_byBuf == null))
				return false;

			// Only uncompressed single-plane data can be read straight from the buffer.
			if ((header.Compression != 0) || (header.Planes != 1))
				return false;

			if (!HasBitsInBuffer())
				return false;

			switch (header.BitCount)
			{
				case 1:
				case 4:
				case 8:
				case 16:
				case 24:
				case 32:
					return true;
			}

			return false;
		}
	}


	//
	internal bool IsMonochrome
	{
		get	{ return (header.BitCount == 1); }
	}


	//
	internal Size Size
	{
		get	{ return new Size(header.Width, Math.Abs(header.Height)); }
	}

	internal int Stride 
	{
		get {
			// ImageSize is a multiple of the padded row size, so this gives the padded row length
			// in bytes.
			return header.ImageSize / Size.Height;
		}
	}


	//
	// dimensions are positive and the pixel rows lie within the buffer
	//
	private bool HasBitsInBuffer()
	{
		if ((header == null) || (_byBuf == null))
			return false;
		if ((header.Width <= 0) || (header.Height == 0) || (header.BitCount <= 0))
			return false;
		// Rows are padded to a 4-byte boundary; for example 24 bits at width 10 gives
		// (240+31)/32*4 = 32 bytes per row.
		long rowSize = (((long)header.BitCount * header.Width + 31) / 32) * 4;
		long imageSize = rowSize * Math.Abs((long)header.Height);
		// ImageSize was recomputed in DibHeader, so this rejects an overflowed (-1) size or one
		// from zero dimensions.
		if (imageSize != header.ImageSize)
			return false;
		// Written as a subtraction so that offset plus size cannot overflow; the whole pixel block
		// must fit inside the buffer.
		return (_nBitsOffset >= 0) && (_nBitsOffset <= _byBuf.Length - imageSize);
	}


	//
	// copies 24-bit or 32-bit bottom-up pixel rows into the bitmap
	//
	internal void FillBitmap(Bitmap bitmap)
	{
		if (!HasBitsInBuffer() || ((header.BitCount != 24) && (header.BitCount != 32)))
			return;

		int height = Math.Min(bitmap.Height, Size.Height);
		int width = Math.Min(bitmap.Width, header.Width);
		int stride = Stride;
		int bytesPerPixel = (header.BitCount == 24) ? 3 : 4;

		for (int y = 0; y < height; y++)
		{
			// DIB rows are stored bottom-up, so the last stored row becomes the top row of the
			// bitmap.
			int row = height - y - 1;
			for (int x = 0; x < width; x++)
			{
				int offset = _nBitsOffset + row * stride + x * bytesPerPixel;
				// Pixels are stored in B,G,R(,A) order; 24-bit data has no alpha and is drawn
				// fully opaque.
				byte alpha = (header.BitCount == 32) ? _byBuf[offset + 3] : (byte)255;
				bitmap.SetPixel(x, y, Color.FromArgb(alpha, _byBuf[offset + 2], _byBuf[offset + 1], _byBuf[offset]));
			}
		}
	}

	
	//
	// GDI routine for simulating DIB within a bitmap handle:
	//
	// Uses GetHdc and ReleaseHdc...
	//
	internal Image ToImage()
	{
		Bitmap breturn;

		// A 1x1 placeholder stands in for data that would read past the buffer.
		if (!HasBitsInBuffer())
			return new Bitmap(1, 1);

		//
		// take the DIB raw subset
		//
		byte[] imagebytes = new byte[_byBuf.Length - _nBitsOffset];
		for (int i = 0; i < imagebytes.Length; i++)
			imagebytes[i] = _byBuf[i + _nBitsOffset];

		//
		// create bitmap from DIB 
		//
		breturn = new Bitmap(1, 1);
		
		using (Graphics g = Graphics.FromImage(breturn))
		{
			IntPtr hdcDest	= g.GetHdc();
			// Flag 4 asks GDI to initialize the bitmap from the supplied bits; the header is
			// passed as both the header and the bitmap info.
			IntPtr hHandle	= CreateDIBitmap(hdcDest, header, 4, imagebytes, header, 0);
			
			if (hHandle != IntPtr.Zero)
			{
				// The placeholder is replaced only when GDI returns a handle; the bitmap copies
				// the pixels, so the handle is deleted right after.
				breturn = Bitmap.FromHbitmap(hHandle);
				DeleteObject(hHandle);
			}

			// The HDC must be released before the Graphics is disposed.
			g.ReleaseHdc(hdcDest);
		}

		return breturn;
	}


	//
	public override int GetHashCode()
	{
		// Hashes the ranges that Equals compares, so equal images share a hash whatever their buffer.
		return _nBiOffset ^ (_nBiSize << 8) ^ (_nBitsOffset << 16) ^ (_nBitsSize << 24);
	}


	public override bool Equals(object obj)
	{	
		DibImage o = (obj as DibImage);
		if (o == null)
			return false;

		//
		// address and bytes size make for a good key
		//
		if ((this._nBiOffset != o._nBiOffset) || (this._nBiSize != o._nBiSize) || (this._nBitsOffset != o._nBitsOffset) || (this._nBitsSize != o._nBitsSize))
			return false;

		// Ranges are equal at this point, so both buffers are indexed with the same offsets.
		for (int i = _nBiOffset, iL = _nBiOffset + _nBiSize ; i < iL; i++)
		{
			if (this._byBuf[i] != o._byBuf[i]) return false;		
		}

		//
		// bits are also important!
		//
		for (int i = _nBitsOffset, iL = _nBitsOffset + _nBitsSize; i < iL; i++)
		{
			if (this._byBuf[i] != o._byBuf[i]) return false;		
		}
	

		return true;
	}


	#region DibInfo
	//
	// Device Independent Bitmap File
	// **not full bitmap scheme, but is a minimum for supporting lack of RTF variations of bitmaps
	//
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal class DibHeader
	{
		internal Int32 HeaderSize;
		internal Int32 Width;
		internal Int32 Height;
		internal Int16 Planes;
		internal Int16 BitCount;
		internal Int32 Compression;
		internal Int32 ImageSize;
		internal Int32 XPelsPerMeter;	// *not used here
		internal Int32 YPelsPerMeter;	// *not used here
		internal Int32 ColorsUsed;
		internal Int32 ColorsImportant;	// *not used here
		/// <summary>
		/// Fixed 256-entry array so the sequential layout marshals as a BITMAPINFO with a full
		/// color table.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=256)] 
		internal Int32[] Palette;

		//
		// readability of reading this file
		//
		internal DibHeader(BinaryReader br)
		{
			//
			// read bitmap info header struct
			//
			HeaderSize		= br.ReadInt32();
			Width			= br.ReadInt32();
			Height			= br.ReadInt32();
			Planes			= br.ReadInt16();
			BitCount		= br.ReadInt16();
			Compression		= br.ReadInt32();
			ImageSize		= br.ReadInt32();
			XPelsPerMeter	= br.ReadInt32();	// *not used here
			YPelsPerMeter	= br.ReadInt32();	// *not used here
			ColorsUsed		= br.ReadInt32();
			ColorsImportant	= br.ReadInt32();	// *not used here

			//
			// well, the a-priori biSizeImage header value might not be the genuine value, so we'll check it ourselves
			//
			long nsize = (((long)BitCount * Width + 31) / 32) * 4 * Math.Abs((long)Height);
			// Any product that does not fit in an Int32 becomes -1, and HasBitsInBuffer then
			// rejects the image.
			ImageSize = (nsize >= 0 && nsize <= Int32.MaxValue) ? (int)nsize : -1;

			//
			// the palette holds at most 256 entries
			//
			if ((ColorsUsed < 0) || (ColorsUsed > 256))
				ColorsUsed = 0;

			//
			// get R,G,B colors used as indexes (1-bit per pixel has 2 for black & white, 4-bit has 16, and 8-bit has 256...)
			//
			int nIndex = 0;
			// Only bit depths below 16 carry a palette; other depths read no palette entries.
			if (BitCount < 16)
			{
				if (ColorsUsed > 0)
				{
					nIndex = ColorsUsed;
				}
				else
				{
					switch (BitCount)
					{
						case 1	: nIndex = (int)Math.Pow(2, 1); break;	// 2
						case 4	: nIndex = (int)Math.Pow(2, 4); break;	// 16			
						case 8	: nIndex = (int)Math.Pow(2, 8); break;	// 256
					}
				}
			}

			// Always 256 entries to match the SizeConst marshalling size, whatever nIndex is.
			Palette = new Int32[256];
			for (int i = 0; i < nIndex; i++)		
				Palette[i] = br.ReadInt32();

		}	
	}
	#endregion
}

#endregion
