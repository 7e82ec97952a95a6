using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GCFScape;
using Xunit;

// Forms and fonts are not safe to use from several test threads at once here.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CGCFScapeTests
{
	/// <summary>
	/// Writes a PAK of the given path and data pairs into a new temporary folder: the header, the
	/// directory, then each file's data, iGap bytes apart.
	/// </summary>
	internal static string WritePak(int iGap, params object[] pEntries)
	{
		string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(sFolder);
		string sPath = Path.Combine(sFolder, "test.pak");
		int iCount = pEntries.Length / 2;

		using(BinaryWriter pWriter = new BinaryWriter(File.Create(sPath)))
		{
			pWriter.Write(Encoding.ASCII.GetBytes("PACK"));
			pWriter.Write(12);
			pWriter.Write(iCount * 64);
			int iOffset = 12 + iCount * 64;
			for(int i = 0; i < iCount; i++)
			{
				byte[] lpName = new byte[56];
				Encoding.ASCII.GetBytes((string)pEntries[2 * i]).CopyTo(lpName, 0);
				pWriter.Write(lpName);
				pWriter.Write(iOffset);
				pWriter.Write(((byte[])pEntries[2 * i + 1]).Length);
				iOffset += ((byte[])pEntries[2 * i + 1]).Length + iGap;
			}
			for(int i = 0; i < iCount; i++)
			{
				pWriter.Write((byte[])pEntries[2 * i + 1]);
				pWriter.Write(new byte[iGap]);
			}
		}
		return sPath;
	}

	internal static T Find<T>(Form pForm, string sName) where T : Control
	{
		return (T)pForm.Controls.Find(sName, true)[0];
	}

	[Fact]
	public void OpenShowsTheFolderTreeAndListsAFolder()
	{
		string sPath = WritePak(0, "readme.txt", new byte[3000], "maps/a.bsp", new byte[10], "maps/b.cfg", new byte[5]);

		using(CGCFScape pWindow = new CGCFScape())
		{
			pWindow.Show();
			Assert.True(pWindow.Open(sPath));
			TreeView tvMain = Find<TreeView>(pWindow, "tvMain");
			ListView lvMain = Find<ListView>(pWindow, "lvMain");

			TreeNode pRoot = tvMain.Nodes[0];
			Assert.Equal("test.pak", pRoot.Text);
			Assert.Single(pRoot.Nodes);
			Assert.Equal("maps", pRoot.Nodes[0].Text);
			Assert.Equal(new[] { "readme.txt", "2 KB", "Text File" }, Texts(lvMain.Items[0]));
			Assert.Equal(new[] { "maps", "2 Items", "Folder" }, Texts(lvMain.Items[1]));

			tvMain.SelectedNode = pRoot.Nodes[0];
			Assert.Equal(new[] { "a.bsp", "10 B", "Half-Life Level" }, Texts(lvMain.Items[0]));
			Assert.Equal(2, lvMain.Items.Count);

			Assert.False(pWindow.Open(Path.Combine(Path.GetDirectoryName(sPath), "missing.pak")));
			File.WriteAllText(sPath + ".txt", "no package");
			Assert.False(pWindow.Open(sPath + ".txt"));
			Assert.Equal("test.pak", tvMain.Nodes[0].Text);
		}
	}

	private static string[] Texts(ListViewItem pItem)
	{
		string[] lpTexts = new string[pItem.SubItems.Count];
		for(int i = 0; i < lpTexts.Length; i++)
			lpTexts[i] = pItem.SubItems[i].Text;
		return lpTexts;
	}
}
