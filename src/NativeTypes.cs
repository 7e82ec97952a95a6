using System;
using System.Runtime.InteropServices;

/// <summary>
/// Options of the native package library, read with hlGetUnsignedInteger and set with hlSetBoolean
/// or, for the progress procs, hlSetVoid.
/// </summary>
internal enum HLOption
{
	HL_VERSION = 0,
	HL_OVERWRITE_FILES = 1,
	HL_PROC_VALIDATE_FILE_PROGRESS = 2,
	HL_PROC_DEFRAGMENT_PROGRESS_EX = 3
}

/// <summary>
/// The progress procs of Module1 as the native package library calls them.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void HLValidateFileProgressProc(void* pFile, uint uiBytesValidated, uint uiBytesTotal, byte* pCancel);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void HLDefragmentProgressExProc(void* pFile, uint uiFilesDefragmented, uint uiFilesTotal, ulong uiBytesDefragmented, ulong uiBytesTotal, byte* pCancel);

// WinMain's instance handles; opaque.
internal struct HINSTANCE__
{
}

namespace HLLib
{
	// An item of the open package as the native library hands it to a progress proc; opaque.
	internal struct CDirectoryItem
	{
	}
}

namespace GCFScape
{
	// The shell's file information of Module1.SHGetFileInfo; nothing in the build reads it.
	internal struct SFileInfo
	{
	}
}
