/*
 * Declares delegate signatures for unmanaged callbacks that read, seek and write entries of a
 * stream, each identified by an integer stream ID.
 */
using System;
using System.Runtime.InteropServices;

public delegate int CreateEntryCallback(int streamID, IntPtr ptrName);

/// <summary>
/// U1 marshals the bool as one byte rather than a four-byte BOOL.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
public delegate bool ShouldExtractEntryCallback(int streamID, IntPtr ptrName);

public delegate int WriteFileCallback(int streamID, IntPtr ptrName, IntPtr buf, int size);

public delegate int CloseFileCallback(int streamID, IntPtr ptrName);

public delegate int ReadCallback(int streamID, IntPtr buf, int size);

/// <summary>
/// Moves the stream to offset, counted from origin.
/// </summary>
public delegate int SeekCallback(int streamID, int offset, int origin);
