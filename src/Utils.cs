/*
 * Turns file sizes and file names into display strings for list columns. Type names come from a
 * table keyed by uppercase extension, which BuildExtTable fills once; FileTypeToString indexes
 * that table directly, so BuildExtTable must run first.
 */
using System;
using System.Collections;

partial class Utils
{
	public static string FileSizeToString(int iFileSize)
	{
		// Passes false as the second argument of the two-argument overload.
		return FileSizeToString(iFileSize, false);
	}
	
	public static string FileTypeToString(string sFileName)
	{		
		// A name with no dot is just "File".
		if(sFileName.LastIndexOf('.') == -1) return "File";

		// Takes the text after the last dot, uppercased: "map.Bsp" gives "BSP" and "Half-Life
		// Level", while "a.tar.gz" gives "GZ", which is absent, so "GZ File".
		string sExt = sFileName.Substring(sFileName.LastIndexOf('.') + 1).ToUpper();
		object objDesc = ExtTable[sExt];

		if(objDesc == null) return sExt + " File";
		else return (string)objDesc;
	}
	
	
	/// <summary>
	/// Null until BuildExtTable runs; keys are uppercase extensions without the dot.
	/// </summary>
	private static Hashtable ExtTable = null;
	
	public static void BuildExtTable()
	{
		// The guard makes repeat calls harmless, since Hashtable.Add throws on a duplicate key.
		if(Utils.ExtTable == null)
		{
			Utils.ExtTable = new Hashtable();
			Utils.ExtTable.Add("EXE", "Application");
			Utils.ExtTable.Add("DLL", "Application Extension");
			Utils.ExtTable.Add("TXT", "Text File");
			Utils.ExtTable.Add("CFG", "Config File");
			Utils.ExtTable.Add("BMP", "Bitmap Image");
			Utils.ExtTable.Add("TGA", "Targa Image");
			Utils.ExtTable.Add("JPG", "JPEG Image");
			Utils.ExtTable.Add("JPEG", "JPEG Image");
			Utils.ExtTable.Add("GIF", "GIF Image");
			Utils.ExtTable.Add("PNG", "PNG Image");
			Utils.ExtTable.Add("ICO", "Icon");
			Utils.ExtTable.Add("HTM", "HTML Document");
			Utils.ExtTable.Add("HTML", "HTML Document");
			Utils.ExtTable.Add("BSP", "Half-Life Level");
			Utils.ExtTable.Add("WAD", "Texture Package");
			Utils.ExtTable.Add("MDL", "Half-Life Model");
			Utils.ExtTable.Add("SPR", "Sprite");
			Utils.ExtTable.Add("WAV", "Wave Audio File");
			Utils.ExtTable.Add("MP3", "MP3 Audio File");
			Utils.ExtTable.Add("AVI", "AVI Video File");
			Utils.ExtTable.Add("MPG", "MPEG Video File");
			Utils.ExtTable.Add("MPEG", "MPEG Video File");
			Utils.ExtTable.Add("RES", "Resource File");
		}
	}
}
