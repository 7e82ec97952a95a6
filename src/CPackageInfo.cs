/*
 * Tracks one package's columns in three lists. The persistent list outlives Clear and remembers
 * each column name's visibility. The current list holds the columns in order. The reference list
 * holds only the visible current columns. Names match without regard to case. The reference list
 * reflects Add calls only after BuildReferences runs.
 */
using System;
using System.Collections;

public class CPackageInfo
{
	private string pName;
	private ArrayList pPersistentInfo;
	private ArrayList pColumnInfoList;
	private ArrayList pReferenceList;

	public CPackageInfo (string pName)
	{
		this.pName = pName;
		this.pPersistentInfo = new ArrayList();
		this.pColumnInfoList = new ArrayList();
		this.pReferenceList = new ArrayList();
	}

	public string Name
	{
		get
		{
			return pName;
		}
	}

	public int GetCount()
	{
		return pColumnInfoList.Count;
	}

	public void Add(string pName)
	{
		for( int i = 0; i < pPersistentInfo.Count; i++ )
		{
			CColumnInfo pInfo = (CColumnInfo)pPersistentInfo[i];

			// Reuse the assumed persistent data
			if( pInfo.Name.Equals(pName, StringComparison.OrdinalIgnoreCase) )
			{
				// The reused object takes the next position and drops any old header, so
				// visibility saved earlier carries over.
				pInfo.Index = this.pColumnInfoList.Count;
				pInfo.Header = null;
				pColumnInfoList.Add(pInfo);
				return;
			}
		}

		// New names start hidden and go into both lists as one shared object.
		CColumnInfo pNewInfo = new CColumnInfo(false, pColumnInfoList.Count, pName);
		pPersistentInfo.Add(pNewInfo);
		pColumnInfoList.Add(pNewInfo);
	}

	public CColumnInfo Get(string pName)
	{
		for( int i = 0; i < pColumnInfoList.Count; i++ )
		{
			CColumnInfo pInfo = (CColumnInfo)pColumnInfoList[i];

			if( pInfo.Name.Equals(pName, StringComparison.OrdinalIgnoreCase) )
			{
				return pInfo;
			}
		}

		return null;
	}

	public CColumnInfo Get(int iIndex)
	{
		return (CColumnInfo)pColumnInfoList[iIndex];
	}

	public void Clear()
	{
		// pPersistentInfo is kept, so a later Add of the same name regains its visibility.
		this.pReferenceList.Clear();
		this.pColumnInfoList.Clear();
	}

	public int GetReferenceCount()
	{
		return pReferenceList.Count;
	}

	public CColumnInfo GetReference(int iIndex)
	{
		return (CColumnInfo)pReferenceList[iIndex];
	}

	public void BuildReferences()
	{
		pReferenceList.Clear();

		for( int i = 0; i < pColumnInfoList.Count; i++ )
		{
			CColumnInfo pColumnInfo = (CColumnInfo)pColumnInfoList[i];

			if( pColumnInfo.Visible)
				pReferenceList.Add(pColumnInfo);
		}
	}

	public int GetPersistentCount()
	{
		return pPersistentInfo.Count;
	}

	public void AddPersistent(string pName, bool bVisible)
	{
		for (int i = 0; i < pPersistentInfo.Count; i++)
		{
			CColumnInfo pInfo = (CColumnInfo)pPersistentInfo[i];

			// Reuse the assumed persistent data
			if (pInfo.Name.Equals(pName, StringComparison.OrdinalIgnoreCase))
			{
				pInfo.Visible = bVisible;
				return;
			}
		}

		// Index stays -1 until Add places it.
		pPersistentInfo.Add(new CColumnInfo(bVisible, pName));
	}

	public CColumnInfo GetPersistent(int iIndex)
	{
		return (CColumnInfo)pPersistentInfo[iIndex];
	}
}
