using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// The OLE32 IStorage interface (compound file storage) that OleStorage drives through the Stg*
/// functions. Members keep the COM v-table order; only CreateStream, OpenStream and Commit are called.
/// </summary>
[ComImport]
[Guid("0000000B-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IOleStorage
{
	[PreserveSig]
	int CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, int grfMode, int reserved1, int reserved2, out IStream ppstm);

	[PreserveSig]
	int OpenStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr reserved1, int grfMode, int reserved2, out IStream ppstm);

	[PreserveSig]
	int CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, int grfMode, int reserved1, int reserved2, out IOleStorage ppstg);

	[PreserveSig]
	int OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IOleStorage pstgPriority, int grfMode, IntPtr snbExclude, int reserved, out IOleStorage ppstg);

	void CopyTo(int ciidExclude, IntPtr rgiidExclude, IntPtr snbExclude, IOleStorage pstgDest);

	void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IOleStorage pstgDest, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName, int grfFlags);

	void Commit(int grfCommitFlags);

	void Revert();

	void EnumElements(int reserved1, IntPtr reserved2, int reserved3, out IntPtr ppenum);

	void DestroyElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);

	void RenameElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsOldName, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName);

	void SetElementTimes([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, ref System.Runtime.InteropServices.ComTypes.FILETIME pctime, ref System.Runtime.InteropServices.ComTypes.FILETIME patime, ref System.Runtime.InteropServices.ComTypes.FILETIME pmtime);

	void SetClass(ref Guid clsid);

	void SetStateBits(int grfStateBits, int grfMask);

	void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag);
}

/// <summary>
/// The OLE32 ILockBytes interface: the byte array under a compound file. StreamLockBytes implements
/// it on a .NET stream so the storage can live in memory.
/// </summary>
[ComImport]
[Guid("0000000A-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ILockBytes
{
	void ReadAt(Int64 ulOffset, IntPtr pv, int cb, out int pcbRead);

	void WriteAt(Int64 ulOffset, IntPtr pv, int cb, out int pcbWritten);

	void Flush();

	void SetSize(Int64 cb);

	void LockRegion(Int64 libOffset, Int64 cb, int dwLockType);

	void UnlockRegion(Int64 libOffset, Int64 cb, int dwLockType);

	void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag);
}
