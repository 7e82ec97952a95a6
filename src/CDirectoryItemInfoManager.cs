/*
 * Resolves files and folders to CDirectoryItemInfo entries kept in a table keyed by type, next to
 * the small and large image lists passed in. Files are keyed by extension and folders by a fixed
 * name.
 */
using System;
using System.Collections;
using System.Windows.Forms;

/* ====================================================================
	Handles item type/icon init and retrieves type/icon
==================================================================== */
public partial class CDirectoryItemInfoManager
{
	private Hashtable FileTypeInfoTable;
	private ImageList SmallImageList;
	private ImageList LargeImageList;

	public CDirectoryItemInfoManager(ImageList SmallImageList, ImageList LargeImageList)
	{
		FileTypeInfoTable = new Hashtable();
		this.SmallImageList = SmallImageList;
		this.LargeImageList = LargeImageList;
	}

	public string GetFileSizeString(int iFileSize)
	{
		return GetFileSizeString(iFileSize, false);
	}

	public CDirectoryItemInfo GetFileTypeInfo(string sFile)
	{
		// Only text after the last dot counts, so "report.tar.gz" gives "GZ". A name with no dot
		// gets "File", and a trailing dot gives an empty type.
		string sType = (sFile.LastIndexOf(".")!=-1)? sFile.Substring(sFile.LastIndexOf(".")+1).ToUpper() : "File";

		return GetItemTypeInfo(sFile, sType, 0x80);
	}

	public CDirectoryItemInfo GetFolderTypeInfo()
	{
		string sType = "Folder";
		return GetItemTypeInfo(sType, sType, 0x10);
	}

	/// <summary>
	/// Returns null when the key is absent, because Hashtable indexing does not throw; keys match
	/// case-sensitively.
	/// </summary>
	public CDirectoryItemInfo GetItemTypeInfo(string sItemType)
	{
		return (CDirectoryItemInfo)FileTypeInfoTable[sItemType];
	}
}
