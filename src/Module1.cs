/*
 * Starts a Windows Forms application once the native package library's reported version has been
 * checked, and declares the native entry points the application uses to open packages, walk
 * folders, and extract, validate and defragment items. Main passes null arguments to WinMain.
 * WinMain enables visual styles, checks the library version, sets the overwrite option and runs
 * the main form. Two static callbacks forward the library's progress reports to the form held in
 * GCFScape.CGCFScape.CurrentInstance, and do nothing when that field is null.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

internal static class Module1
{
	/// <summary>
	/// The caller supplies the result buffer and its size in cbFileInfo, and the call fills in file
	/// information for pszPath.
	/// </summary>
	[DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
	public static extern unsafe int SHGetFileInfo(sbyte* pszPath, uint dwFileAttributes, GCFScape.SFileInfo* FileInfo, uint cbFileInfo, uint uFlags);

	/// <summary>
	/// The HLLib imports below use the cdecl convention, and flags are passed as bytes, as in the
	/// hlSetBoolean call in WinMain.
	/// </summary>
	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint hlGetUnsignedInteger(HLOption option);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void hlSetBoolean(HLOption option, byte value);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void hlSetVoid(HLOption option, IntPtr value);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern byte hlPackageOpen(string lpFileName);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint hlPackageGetItemCount();

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint hlFolderGetCount(uint uiFolder);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint hlFolderGetItem(uint uiFolder, uint uiIndex);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern IntPtr hlItemGetName(uint uiItem);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int hlItemGetType(uint uiItem);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint hlFileGetSize(uint uiItem);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern byte hlItemExtract(uint uiItem, string lpPath);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern byte hlFileValidate(uint uiItem);

	[DllImport("HLLib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern byte hlPackageDefragment();

	/// <summary>
	/// When no form instance exists the report is dropped and pCancel is left untouched.
	/// </summary>
	internal static unsafe void ValidateFileProgressProc(void* pFile, uint uiBytesExtracted, uint uiBytesTotal, byte* pCancel)
	{
		if (GCFScape.CGCFScape.CurrentInstance != null)
		{
			GCFScape.CGCFScape.CurrentInstance.UpdateFileProgress(pFile, uiBytesExtracted, uiBytesTotal, pCancel);
		}
	}

	/// <summary>
	/// File counts are 32-bit while byte counts are 64-bit, and pFile is cast to the directory item
	/// type before it is forwarded.
	/// </summary>
	internal static unsafe void DefragmentProgressExProc(void* pFile, uint uiFilesDefragmented, uint uiFilesTotal, ulong uiBytesDefragmented, ulong uiBytesTotal, byte* pCancel)
	{
		if (GCFScape.CGCFScape.CurrentInstance != null)
		{
			GCFScape.CGCFScape.CurrentInstance.UpdateDefragmentProgress((HLLib.CDirectoryItem*)pFile, uiFilesDefragmented, uiFilesTotal, uiBytesDefragmented, uiBytesTotal, pCancel);
		}
	}

	[STAThread]
	internal static unsafe int Main()
	{
		// WinMain ignores all four arguments, so the null handles and the zero show flag have no
		// effect.
		return WinMain(null, null, null, 0);
	}

	[STAThread]
	internal static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
	{
		// Visual styles have to be enabled before the first message box or form is created, or
		// those windows are drawn without them.
		Application.EnableVisualStyles();
		Application.DoEvents();
		// The message box appears only when the reported version differs from the expected value.
		// Answering No exits with code 1, and Yes continues.
		if (hlGetUnsignedInteger(HLOption.HL_VERSION) != 33818112u && MessageBox.Show("Invalid HLLib.dll version number.\n\nThe HLLib.dll you are using is not the one GCFScape was compiled against,\nthis could cause any number of wierd things to happen.\n\nRun GCFScape anyways?", "GCFScape", MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No)
		{
			return 1;
		}
		// Setting the option before the form runs makes it apply to every operation the form
		// starts.
		hlSetBoolean(HLOption.HL_OVERWRITE_FILES, 1);
		// This call blocks until the main form closes, after which WinMain returns 0.
		Application.Run(new GCFScape.CGCFScape());
		return 0;
	}
}
