/*
 * Drives the main window against PAK files written on the fly. WritePak lays out a header, a
 * directory of 64-byte entries and then the data, and Find fetches controls by name. Each test
 * gets a new package in its own temporary folder. Together they check the tree and list,
 * extraction under the overwrite option, validation of a truncated file, removal of gaps by
 * defragmentation, and the abort path of the progress procs.
 */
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
		// A new folder for each call keeps runs from sharing extracted files.
		string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(sFolder);
		string sPath = Path.Combine(sFolder, "test.pak");
		// Arguments alternate between path and byte array; integer division drops an odd trailing
		// one.
		int iCount = pEntries.Length / 2;

		using(BinaryWriter pWriter = new BinaryWriter(File.Create(sPath)))
		{
			pWriter.Write(Encoding.ASCII.GetBytes("PACK"));
			// The directory starts right after the 12-byte header (4 magic bytes and two ints),
			// followed by its length at 64 bytes an entry.
			pWriter.Write(12);
			pWriter.Write(iCount * 64);
			// First data byte. Two entries put the data at 12 + 128 = 140; with sizes 5 and 6 and
			// a gap of 100, the second file starts at 140 + 5 + 100 = 245.
			int iOffset = 12 + iCount * 64;
			for(int i = 0; i < iCount; i++)
			{
				// 56 zero-filled name bytes plus two ints make each 64-byte entry; a name over 56
				// bytes makes CopyTo throw.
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
				// The gap follows every file, the last one too, so the file grows by iCount *
				// iGap.
				pWriter.Write(new byte[iGap]);
			}
		}
		return sPath;
	}

	internal static T Find<T>(Form pForm, string sName) where T : Control
	{
		// Searches all nested controls by Name and throws when none matches.
		return (T)pForm.Controls.Find(sName, true)[0];
	}

	[Fact]
	public void OpenShowsTheFolderTreeAndListsAFolder()
	{
		// A slash in a name makes a folder: one root file and a maps folder holding two files.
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
			// Open's selection listed the root. The folder row comes second, after readme.txt, and
			// shows its item count as size.
			Assert.Equal("2 Items", lvMain.Items[1].SubItems[1].Text);
			Assert.Equal("Folder", lvMain.Items[1].SubItems[2].Text);

			tvMain.SelectedNode = pRoot.Nodes[0];
			Assert.Equal(2, lvMain.Items.Count);
			Assert.Equal("a.bsp", lvMain.Items[0].Text);
			Assert.Equal("10 B", lvMain.Items[0].SubItems[1].Text);
			Assert.Equal("Half-Life Level", lvMain.Items[0].SubItems[2].Text);

			// Neither a missing file nor a file that is no package replaces the tree shown.
			Assert.False(pWindow.Open(Path.Combine(Path.GetDirectoryName(sPath), "missing.pak")));
			File.WriteAllText(sPath + ".txt", "no package");
			Assert.False(pWindow.Open(sPath + ".txt"));
			Assert.Equal("test.pak", tvMain.Nodes[0].Text);
		}
	}

	[Fact]
	public void ExtractWritesAFileAndAFolderAndOverwritesAsTheOptionSays()
	{
		byte[] lpReadme = Encoding.ASCII.GetBytes("readme"), lpMap = Encoding.ASCII.GetBytes("map data");
		string sPath = WritePak(0, "readme.txt", lpReadme, "maps/a.bsp", lpMap);
		string sFolder = Path.GetDirectoryName(sPath), sMap = Path.Combine(sFolder, "maps", "a.bsp");

		using(CGCFScape pWindow = new CGCFScape())
		{
			pWindow.Show();
			pWindow.Open(sPath);
			// Selects readme.txt, the root's first row, so Extract takes the list selection.
			Find<ListView>(pWindow, "lvMain").Items[0].Selected = true;
			pWindow.Extract(sFolder);
			Assert.Equal(lpReadme, File.ReadAllBytes(Path.Combine(sFolder, "readme.txt")));

			TreeView tvMain = Find<TreeView>(pWindow, "tvMain");
			// Selecting the maps node refills the list with nothing selected, so Extract falls
			// back to the folder and writes maps/a.bsp.
			tvMain.SelectedNode = tvMain.Nodes[0].Nodes[0];
			pWindow.Extract(sFolder);
			Assert.Equal(lpMap, File.ReadAllBytes(sMap));

			File.WriteAllText(sMap, "old");
			// With overwriting off, the changed file stays; with it back on, the package data
			// returns.
			Module1.hlSetBoolean(HLOption.HL_OVERWRITE_FILES, 0);
			pWindow.Extract(sFolder);
			Assert.Equal("old", File.ReadAllText(sMap));
			Module1.hlSetBoolean(HLOption.HL_OVERWRITE_FILES, 1);
			pWindow.Extract(sFolder);
			Assert.Equal(lpMap, File.ReadAllBytes(sMap));
		}
	}

	[Fact]
	public void ValidateNamesTheFileThatRunsPastTheEnd()
	{
		string sPath = WritePak(0, "a.txt", new byte[100], "maps/b.bsp", new byte[100]);
		// Cutting 10 bytes leaves the second file's data running past the end.
		using(FileStream pStream = File.OpenWrite(sPath))
			pStream.SetLength(pStream.Length - 10);

		using(CGCFScape pWindow = new CGCFScape())
		{
			pWindow.Open(sPath);
			Assert.Equal("1 of 2 files are whole.\n\nCorrupt:\nb.bsp", pWindow.Validate());
		}
	}

	[Fact]
	public void DefragmentRemovesTheGapsAndKeepsTheData()
	{
		byte[] lpA = Encoding.ASCII.GetBytes("first"), lpB = Encoding.ASCII.GetBytes("second");
		// 100 bytes follow each of the two files, so defragmenting should remove 200.
		string sPath = WritePak(100, "a.txt", lpA, "maps/b.bsp", lpB);
		long iLength = new FileInfo(sPath).Length;

		using(CGCFScape pWindow = new CGCFScape())
		{
			pWindow.Open(sPath);
			Assert.True(pWindow.Defragment());
			Assert.Equal(iLength - 200, new FileInfo(sPath).Length);
			byte[] lpData = File.ReadAllBytes(sPath);
			// The test expects the data packed straight after the 12-byte header.
			Assert.Equal("firstsecond", Encoding.ASCII.GetString(lpData, 12, lpA.Length + lpB.Length));
		}
	}

	[Fact]
	public unsafe void AbortMakesUpdateFileProgressCancel()
	{
		byte bCancel = 0;

		using(CGCFScape pWindow = new CGCFScape())
		{
			// With no progress window open, this first call opens the one whose Abort button is
			// clicked below.
			pWindow.UpdateDefragmentProgress(null, 0, 2, 0, 0, &bCancel);
			pWindow.UpdateFileProgress(null, 0, 0, &bCancel);
			Assert.Equal(0, bCancel);

			Form pAbort = Application.OpenForms["CAbort"];
			// The click is expected to raise the abort event that sets bAbort.
			Find<Button>(pAbort, "btnAbort").PerformClick();
			pWindow.UpdateFileProgress(null, 0, 0, &bCancel);
			Assert.Equal(1, bCancel);
		}
	}
}
