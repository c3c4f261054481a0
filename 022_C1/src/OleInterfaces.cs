/*
 * Wraps the OLE32 compound-file API so .NET code can create or open a structured storage, either
 * on a disk file or on a managed Stream, and read or write named streams inside it. OleStorage's
 * factory methods call the native Stg* functions and wrap the returned storage; the Stream-based
 * variants pass a StreamLockBytes adapter, through which the native code reads and writes the
 * managed stream by absolute offset. Named streams come back as ComStream, a Stream over a COM
 * IStream that keeps its own position counter. Disposing an OleStorage commits pending changes and
 * then releases the COM storage.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using C1.C1Excel;

#region OleStorage helper class
// OLE storage helper class
internal class OleStorage: IDisposable
{
	/// <summary>
	/// Mode flags are ORed into the mode arguments of the native calls; for example CreateMode |
	/// ShareExclusive | ReadWriteAccess gives 0x1000 | 0x10 | 0x2 = 0x1012.
	/// </summary>
	internal const int DirectMode = 0x00000000;
	internal const int PriorityMode = 0x00010000;
	internal const int ExtendedModeFlag = 0x08000000;
	/// <summary>
	/// ReadAccess and DirectMode are zero, so ORing them in changes nothing; read access simply
	/// means no write bit is set.
	/// </summary>
	internal const int ReadAccess = 0x00000000;
	internal const int WriteAccess = 0x00000001;
	internal const int ReadWriteAccess = 0x00000002;
	internal const int ShareDenyNone = 0x00000040;
	internal const int ShareDenyRead = 0x00000030;
	internal const int ShareDenyWrite = 0x00000020;
	internal const int ShareExclusive = 0x00000010;
	internal const int SharedOpenMode = 0x00040000;
	internal const int DeleteOnReleaseMode = 0x04000000;
	internal const int CreateMode = 0x00001000;
	/// <summary>
	/// Indicates that an existing storage is being converted. It may be used only during a storage conversion.
	/// </summary>
	internal const int ConvertMode = 0x00020000;
	internal const int DefaultOpenMode = 0x00000000;
	internal const int NoSnapshotMode = 0x00200000;

	// P/Invoke signatures for OLE32.DLL
	private static class NativeMethods
	{
		/// <summary>
		/// Each of these returns an HRESULT, where zero means success; the factory methods below
		/// test for exactly that.
		/// </summary>
		[DllImport("OLE32.DLL")]
		internal static extern int StgCreateDocfileOnILockBytes(ILockBytes @ILockBytes, int dwFlags, int dwReserved, out IOleStorage @IStotage);

		[DllImport("OLE32.DLL")]
		internal static extern int StgOpenStorageOnILockBytes(ILockBytes @ILockBytes, IOleStorage @IStorage, int dwFlags, IntPtr aexclude, int reserved, out IOleStorage @IStorage1);

		[DllImport("OLE32.DLL")]
		internal static extern int StgCreateDocfile([MarshalAs(UnmanagedType.LPWStr)]string pszPath, int dwFlags, int dwReserved, out IOleStorage IStorage);

		[DllImport("OLE32.DLL")]
		internal static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)]string pwcsName, IntPtr pstgPriority, int grfMode, IntPtr pExclude, int reserved, out IOleStorage IStorage);
	}

	#region constructors
	// call from the code below, all interface members are hidden
	private OleStorage(IOleStorage storage)
	{
		// Reached only through the factory methods, which reject a nonzero HRESULT or a null
		// storage first, so _storage is non-null after construction.
		_storage = storage;
	}
	// open pre-existing storage file
	internal static OleStorage OpenStorageFile(string path)
	{
		int mode = SharedOpenMode;
		IOleStorage storage = null;
		int hr = NativeMethods.StgOpenStorage(path, IntPtr.Zero, mode, IntPtr.Zero, 0, out storage);
		// Any failure becomes an IOException, and the native error code is not kept.
		if (hr != 0 || storage == null)
			throw new IOException(Strings.CannotOpenStorageFile);
		return new OleStorage(storage);
	}
	// create new storage file
	internal static OleStorage CreateStorageFile(string path)
	{
		int mode = CreateMode | ShareExclusive | ReadWriteAccess;
		IOleStorage storage = null;
		int hr = NativeMethods.StgCreateDocfile(path, mode, 0, out storage);
		if (hr != 0 || storage == null)
			throw new IOException(Strings.CannotCreateStorageFile);
		return new OleStorage(storage);
	}
	// open pre-existing storage
	internal static OleStorage OpenStorageStream(Stream stream)
	{
		int mode = SharedOpenMode;
		IOleStorage storage = null;
		// The parent storage is null and there is no exclusion list; every ReadAt or WriteAt on
		// the adapter sets Position, so the stream passed in must be seekable.
		int hr = NativeMethods.StgOpenStorageOnILockBytes(new StreamLockBytes(stream), null, mode, IntPtr.Zero, 0, out storage);
		if (hr != 0 || storage == null)
			throw new IOException(Strings.CannotOpenStorageFile);
		return new OleStorage(storage);
	}
	// create new storage
	internal static OleStorage CreateStorageStream(Stream stream)
	{
		int mode = CreateMode | ShareExclusive | ReadWriteAccess;
		IOleStorage storage = null;
		int hr = NativeMethods.StgCreateDocfileOnILockBytes(new StreamLockBytes(stream), mode, 0, out storage);
		if (hr != 0 || storage == null)
			throw new IOException(Strings.CannotCreateStorageStream);
		return new OleStorage(storage);
	}
	#endregion

	#region IDisposable Members
	// Dispose() releases everything directly or by calling another Dispose()
	/// <summary>
	/// Release the underlying COM resources used by OleStorage to save the file. Call Dispose when done using OleStorage.
	/// </summary>
	public void Dispose()
	{
		// Commit errors are swallowed so the COM release below still runs.
		try
		{
			_storage.Commit(0);
		}
		catch (Exception)
		{
		}
		Marshal.FinalReleaseComObject(_storage);
		// After this, any further call on the instance dereferences the null field and fails.
		_storage = null;
	}
	#endregion

	#region object model
	// create new stream
	internal ComStream CreateStream(string name)
	{
		int mode = CreateMode | ShareExclusive | ReadWriteAccess;
		System.Runtime.InteropServices.ComTypes.IStream stream = null;
		int hr = _storage.CreateStream(name, mode, 0, 0, out stream);
		if (hr != 0 || stream == null)
			throw new ArgumentException(string.Format("{0} ({1}).", Strings.CannotCreateStream, name));
		return new ComStream(stream);
	}
	// open stream
	internal ComStream OpenStream(string name)
	{
		System.Runtime.InteropServices.ComTypes.IStream stream = null;
		// Streams inside a compound file must be opened with exclusive sharing; this one is
		// read-only.
		int mode = ShareExclusive | ReadAccess;
		int hr = _storage.OpenStream(name, IntPtr.Zero, mode, 0, out stream);
		if (hr != 0 || stream == null)
			throw new ArgumentException(string.Format("{0} ({1}).", Strings.CannotOpenStream, name));
		return new ComStream(stream);
	}
	#endregion

	// ** fields
	private IOleStorage _storage;
}
#endregion

#region ComStream helper class
// Simple Stream wrapper around a COM IStream
internal class ComStream : Stream, IDisposable
{
	/// <summary>
	/// Origin codes for IStream.Seek; only STREAM_SEEK_SET is passed in this class.
	/// </summary>
	private const int STREAM_SEEK_SET = 0;
	private const int STREAM_SEEK_CUR = 1;
	private const int STREAM_SEEK_END = 2;

	#region ** fields
	private System.Runtime.InteropServices.ComTypes.IStream _comStream;
	/// <summary>
	/// Mirrors the COM stream's position and is advanced by every read, write and seek, so Position
	/// never queries the COM stream.
	/// </summary>
	private long _pos;
	#endregion

	#region ** ctor
	internal ComStream(System.Runtime.InteropServices.ComTypes.IStream comStream)
	{
		_comStream = comStream;
	}
	#endregion

	#region IDisposable Members
	/// <summary>
	/// Declared with new, so it hides Stream.Dispose and runs only when called through a
	/// ComStream-typed reference.
	/// </summary>
	public new void Dispose()
	{
		base.Dispose();
		Marshal.FinalReleaseComObject(_comStream);
		_comStream = null;
	}
	#endregion

	#region overridden Stream implementation
	public override bool CanRead
	{
		get { return true; }
	}
	public override bool CanWrite
	{
		get { return true; }
	}
	public override bool CanSeek
	{
		get { return true; }
	}
	public override void Flush()
	{
	}
	public override Int64 Length
	{
		// Length is never queried from the COM stream, so it is always -1; for the same reason
		// Seek refuses SeekOrigin.End.
		get { return -1; }
	}
	public override Int64 Position
	{
		get { return _pos; }
		set
		{
			_pos = value;
			// The new-position output pointer is null, so the COM result is discarded and _pos is
			// taken as the position.
			_comStream.Seek(_pos, STREAM_SEEK_SET, IntPtr.Zero);
		}
	}
	public override int Read(byte[] buffer, int offset, int count)
	{
		// With a nonzero offset, data is read into a temporary buffer and only the bytes actually
		// read are copied; for example, offset 4, count 10 and 6 bytes read fill buffer[4] through
		// buffer[9].
		if (offset == 0)
		{
			count = ReadFromStream(buffer, count);
		}
		else
		{
			byte[] tempBuffer = new byte[count];
			count = ReadFromStream(tempBuffer, count);
			for (int i = 0; i < count; i++)
				buffer[i + offset] = tempBuffer[i];
		}
		return count;
	}
	public override void Write(byte[] buffer, int offset, int count)
	{
		// IStream.Write takes data from the start of the array, so a nonzero offset first copies
		// buffer[offset] through buffer[offset+count-1] into a new array.
		if (offset == 0)
		{
			WriteToStream(buffer, count);
		}
		else
		{
			byte[] tempBuffer = new byte[count];
			for (int i = 0; i < count; i++)
				tempBuffer[i] = buffer[i + offset];
			WriteToStream(tempBuffer, count);
		}
	}
	public override Int64 Seek(Int64 offset, SeekOrigin origin)
	{
		switch (origin)
		{
			case SeekOrigin.Begin:
				Position = offset;
				break;
			case SeekOrigin.Current:
				// Relative seeks add to the tracked position; at 100, Seek(-20, Current) sets
				// Position to 80 and moves the COM stream to 80.
				Position = Position + offset;
				break;
			case SeekOrigin.End:
				throw new NotSupportedException(Strings.CannotSeekToEndOfStream);
		}
		return Position;
	}
	public override void SetLength(Int64 value)
	{
		throw new NotSupportedException(Strings.CannotSetStreamLength);
	}
	#endregion

	#region ** implementation
	internal unsafe int ReadFromStream(byte[] buffer, int count)
	{
		int read = 0;
		// The byte count is written through a pointer to a local, which needs unsafe code; it can
		// be less than count, and zero at end of stream.
		_comStream.Read(buffer, count, (IntPtr)(&read));
		_pos += read;
		return read;
	}
	internal void WriteToStream(byte[] buffer, int count)
	{
		// The written count is not retrieved, so _pos assumes all count bytes were written.
		_comStream.Write(buffer, count, IntPtr.Zero);
		_pos += count;
	}
	#endregion
}

/// <summary>
/// Gives the OLE32 docfile functions a byte-array view of a managed Stream by positioning the
/// stream absolutely on each call.
/// </summary>
internal class StreamLockBytes : ILockBytes
{
	/// <summary>
	/// The StreamLockBytes implements the ILockBytes interface on a stream. That way, the stream is accessible to the Compound File Docfile API of the OLE32.DLL
	/// </summary>
	/// <param name="stream"></param>
	public StreamLockBytes(Stream stream) 
	{
		_stream = stream;
	}

	private Stream _stream;

	void ILockBytes.ReadAt(Int64 ulOffset, IntPtr pv, int cb, out int pcbRead)
	{
		_stream.Position = (long)ulOffset;
		byte[] buffer = new byte[cb];
		pcbRead = _stream.Read(buffer, 0, cb);
		// Only the pcbRead bytes that Stream.Read returned are copied to native memory.
		Marshal.Copy(buffer, 0, pv, pcbRead);
	}

	void ILockBytes.WriteAt(Int64 ulOffset, IntPtr pv, int cb, out int pcbWritten)
	{
		_stream.Position = (long)ulOffset;
		byte[] buffer = new byte[cb];
		Marshal.Copy(pv, buffer, 0, cb);
		_stream.Write(buffer, 0, cb);
		// Stream.Write either writes all cb bytes or throws, so cb is reported as written.
		pcbWritten = cb;
	}

	void ILockBytes.Flush()
	{
		_stream.Flush();
	}

	void ILockBytes.SetSize(Int64 cb)
	{
		_stream.SetLength((long)cb);
	}

	void ILockBytes.LockRegion(Int64 libOffset, Int64 cb,int dwLockType)
	{
		// No-op
	}

	void ILockBytes.UnlockRegion(Int64 libOffset, Int64 cb, int dwLockType)
	{
		// No-op
	}

	void ILockBytes.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
	{
		// Only cbSize is filled in; every other STATSTG field keeps its default value.
		pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
		pstatstg.cbSize = _stream.Length;
	}
}
#endregion
