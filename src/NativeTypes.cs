using System;

/// <summary>
/// Options of the native package library, read with hlGetUnsignedInteger and set with hlSetBoolean.
/// </summary>
internal enum HLOption
{
	HL_VERSION = 0,
	HL_OVERWRITE_FILES = 1
}

/// <summary>
/// The window's instance handle of WinMain; opaque.
/// </summary>
internal struct HINSTANCE__
{
}

namespace HLLib
{
	/// <summary>
	/// An item of the open package as the native library hands it to a progress proc; opaque.
	/// </summary>
	internal struct CDirectoryItem
	{
	}
}

namespace GCFScape
{
	/// <summary>
	/// The shell's file information filled by Module1.SHGetFileInfo; nothing in the build reads it.
	/// </summary>
	internal struct SFileInfo
	{
	}
}
