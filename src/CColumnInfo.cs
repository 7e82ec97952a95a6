/*
 * Holds one ListView column's name, visibility flag, position and the ColumnHeader bound to it.
 * Only the name is fixed after construction; CPackageInfo sets visibility, index and header as
 * columns are rebuilt.
 */
using System.Windows.Forms;
using System;

/* ======================================================
	Column info in ListView
   ====================================================== */
public class CColumnInfo
{
	private bool bVisible;
	private int iIndex;
	private string pName;
	private ColumnHeader pHeader;

	public CColumnInfo(bool bVisible, int iIndex, string pName)
	{
		this.bVisible = bVisible;
		this.iIndex = iIndex;
		this.pName = pName;
		this.pHeader = null;
	}

	/// <summary>
	/// Index -1 marks an entry not yet placed in a column list; CPackageInfo.Add gives it a real
	/// index.
	/// </summary>
	public CColumnInfo(bool bVisible, string pName)
	{
		this.bVisible = bVisible;
		this.iIndex = -1;
		this.pName = pName;
		this.pHeader = null;
	}

	public bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			bVisible = value;
		}
	}

	public int Index
	{
		get
		{
			return iIndex;
		}
		set
		{
			iIndex = value;
		}
	}

	public string Name
	{
		get
		{
			return pName;
		}
	}

	public ColumnHeader Header
	{
		get
		{
			return pHeader;
		}

		set
		{
			pHeader = value;
		}
	}
}
