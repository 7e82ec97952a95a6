/*
 * Keeps a list of CPackageInfo entries that can be looked up by position or by name, ignoring
 * case; a name lookup never fails.
 */
using System;
using System.Collections;

public class CColumnInfoManager
{
	private ArrayList pPackageInfoList;

	public CColumnInfoManager()
	{
		pPackageInfoList = new ArrayList();
	}

	public int GetCount()
	{
		return pPackageInfoList.Count;
	}

	public CPackageInfo Get(string pName)
	{
		for (int i = 0; i < pPackageInfoList.Count; i++)
		{
			CPackageInfo pInfo = (CPackageInfo)pPackageInfoList[i];

			if (pInfo.Name.Equals(pName, StringComparison.OrdinalIgnoreCase))
			{
				return pInfo;
			}
		}

		// A miss appends a new entry, so GetCount rises by one after each unseen name.
		CPackageInfo pNewInfo = new CPackageInfo(pName);
		pPackageInfoList.Add(pNewInfo);
		return pNewInfo;

	}

	public CPackageInfo Get(int iIndex)
	{
		return (CPackageInfo)pPackageInfoList[iIndex];
	}
}
