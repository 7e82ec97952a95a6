/*
 * Read-only record of a directory item's type name, description, image-list index and four icons:
 * small and large, each in a normal and an open form. The constructor fixes every value, and
 * nothing changes them afterward.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class CDirectoryItemInfo
{
	private string sType;
	private string sDescription;
	private int iIconIndex;

	private Icon oSmallIcon;
	private Icon oLargeIcon;
	private Icon oSmallIconOpen;
	private Icon oLargeIconOpen;

	/// <summary>
	/// No argument is checked, so null icons or text are stored as given and returned by the
	/// getters.
	/// </summary>
	public CDirectoryItemInfo(string sType, string sDescription, int iIconIndex, Icon oSmallIcon, Icon oLargeIcon, Icon oSmallIconOpen, Icon oLargeIconOpen)
	{
		this.sType = sType;
		this.sDescription = sDescription;
		this.iIconIndex = iIconIndex;

		this.oSmallIcon = oSmallIcon;
		this.oLargeIcon = oLargeIcon;
		this.oSmallIconOpen = oSmallIconOpen;
		this.oLargeIconOpen = oLargeIconOpen;
	}

	public string Type
	{
		get
		{
			return sType;
		}
	}

	public string Description
	{
		get
		{
			return sDescription;
		}
	}

	public int IconIndex
	{
		get
		{
			return iIconIndex;
		}
	}

	public Icon SmallIcon
	{
		get
		{
			return oSmallIcon;
		}
	}

	public Icon LargeIcon
	{
		get
		{
			return oLargeIcon;
		}
	}

	public Icon SmallIconOpen
	{
		get
		{
			return oSmallIconOpen;
		}
	}

	public Icon LargeIconOpen
	{
		get
		{
			return oLargeIconOpen;
		}
	}
}
