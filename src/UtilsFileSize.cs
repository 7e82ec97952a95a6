using System;

partial class Utils
{
	/// <summary>
	/// Under 1 KB the size reads in bytes, under 1 MB in whole KB, else in whole MB. bBytes gives
	/// bytes whatever the size.
	/// </summary>
	public static string FileSizeToString(int iFileSize, bool bBytes)
	{
		if(bBytes || iFileSize < 1024) return iFileSize.ToString() + " B";
		if(iFileSize < 1024 * 1024) return (iFileSize / 1024).ToString() + " KB";
		return (iFileSize / (1024 * 1024)).ToString() + " MB";
	}
}
