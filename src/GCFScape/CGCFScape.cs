/*
 * Browses a package opened through the native library in Module1. Open builds a tree of the
 * package's folders, selecting a tree node lists that folder's items, and the File menu runs
 * extract, validate and defragment. Those three operations share one progress window (pAbort) and
 * one abort flag (bAbort). BeginProgress resets the flag and opens the window, the window's Abort
 * event sets the flag, and EndProgress disposes the window. During validation and defragmentation
 * the library reports progress through the procs registered in the constructor, which end in
 * UpdateFileProgress and UpdateDefragmentProgress.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GCFScape
{
	public class CGCFScape : System.Windows.Forms.Form
	{
		/// <summary>
		/// The window Module1's progress procs forward to; set by the constructor.
		/// </summary>
		public static CGCFScape CurrentInstance = null;

		// Kept alive here while the native library holds them.
		private static unsafe HLValidateFileProgressProc pValidateFileProgressProc = new HLValidateFileProgressProc(Module1.ValidateFileProgressProc);
		private static unsafe HLDefragmentProgressExProc pDefragmentProgressExProc = new HLDefragmentProgressExProc(Module1.DefragmentProgressExProc);

		/// <summary>
		/// Path of the last package that opened; Defragment reopens it from here, and it is null
		/// until a package opens.
		/// </summary>
		private string sPackagePath = null;
		/// <summary>
		/// Progress window of the running operation, or null when none runs;
		/// UpdateDefragmentProgress reads null as its first call.
		/// </summary>
		private CAbort pAbort = null;
		/// <summary>
		/// Cleared by BeginProgress and set by the progress window's Abort event; the extract and
		/// validate loops and both progress procs poll it.
		/// </summary>
		private bool bAbort = false;

		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuFileOpen;
		private System.Windows.Forms.MenuItem mnuFileExtract;
		private System.Windows.Forms.MenuItem mnuFileValidate;
		private System.Windows.Forms.MenuItem mnuFileDefragment;
		private System.Windows.Forms.TreeView tvMain;
		private System.Windows.Forms.ListView lvMain;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chSize;
		private System.Windows.Forms.ColumnHeader chType;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CGCFScape()
		{
			InitializeComponent();

			// Built before any package can be opened, so the list rows can take their file types
			// from it.
			Utils.BuildExtTable();
			// Set before the procs are registered, since they reach the window only through this
			// field; a second window replaces the first here.
			CurrentInstance = this;
			// The pointer handed to the library does not keep its delegate alive, which is why the
			// delegates are held in static fields.
			Module1.hlSetVoid(HLOption.HL_PROC_VALIDATE_FILE_PROGRESS, Marshal.GetFunctionPointerForDelegate(pValidateFileProgressProc));
			Module1.hlSetVoid(HLOption.HL_PROC_DEFRAGMENT_PROGRESS_EX, Marshal.GetFunctionPointerForDelegate(pDefragmentProgressExProc));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFileOpen = new System.Windows.Forms.MenuItem();
			this.mnuFileExtract = new System.Windows.Forms.MenuItem();
			this.mnuFileValidate = new System.Windows.Forms.MenuItem();
			this.mnuFileDefragment = new System.Windows.Forms.MenuItem();
			this.tvMain = new System.Windows.Forms.TreeView();
			this.lvMain = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuFile });
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuFileOpen, this.mnuFileExtract, this.mnuFileValidate, this.mnuFileDefragment });
			this.mnuFile.Text = "&File";
			// 
			// mnuFileOpen
			// 
			this.mnuFileOpen.Index = 0;
			this.mnuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuFileOpen.Text = "&Open...";
			this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
			// 
			// mnuFileExtract
			// 
			this.mnuFileExtract.Index = 1;
			this.mnuFileExtract.Text = "&Extract...";
			this.mnuFileExtract.Click += new System.EventHandler(this.mnuFileExtract_Click);
			// 
			// mnuFileValidate
			// 
			this.mnuFileValidate.Index = 2;
			this.mnuFileValidate.Text = "&Validate";
			this.mnuFileValidate.Click += new System.EventHandler(this.mnuFileValidate_Click);
			// 
			// mnuFileDefragment
			// 
			this.mnuFileDefragment.Index = 3;
			this.mnuFileDefragment.Text = "&Defragment";
			this.mnuFileDefragment.Click += new System.EventHandler(this.mnuFileDefragment_Click);
			// 
			// tvMain
			// 
			this.tvMain.Dock = System.Windows.Forms.DockStyle.Left;
			this.tvMain.HideSelection = false;
			this.tvMain.Name = "tvMain";
			this.tvMain.Size = new System.Drawing.Size(200, 453);
			this.tvMain.TabIndex = 0;
			this.tvMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterSelect);
			// 
			// lvMain
			// 
			this.lvMain.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chName, this.chSize, this.chType });
			this.lvMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvMain.Name = "lvMain";
			this.lvMain.TabIndex = 1;
			this.lvMain.View = System.Windows.Forms.View.Details;
			this.lvMain.DoubleClick += new System.EventHandler(this.lvMain_DoubleClick);
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 200;
			// 
			// chSize
			// 
			this.chSize.Text = "Size";
			this.chSize.Width = 80;
			// 
			// chType
			// 
			this.chType.Text = "Type";
			this.chType.Width = 140;
			// 
			// CGCFScape
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lvMain, this.tvMain });
			this.Menu = this.mnuMain;
			this.Name = "CGCFScape";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "GCFScape";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Opens the package at sPath and shows its folders; a file that is no package answers false
		/// and leaves the window as it was.
		/// </summary>
		public bool Open(string sPath)
		{
			// On failure nothing below runs, so the old tree, list and sPackagePath stay.
			if(Module1.hlPackageOpen(sPath) == 0)
			{
				return false;
			}

			// Item 0 serves as the root folder: listing the root shows the package's top-level
			// files and folders.
			GCFTreeNode pRoot = new GCFTreeNode(System.IO.Path.GetFileName(sPath), 0, 0);
			AddFolders(pRoot);

			// The list is cleared before the tree, so no rows of the old package remain; selecting
			// the new root then lists it through tvMain_AfterSelect.
			this.lvMain.Items.Clear();
			this.tvMain.Nodes.Clear();
			this.tvMain.Nodes.Add(pRoot);
			this.tvMain.SelectedNode = pRoot;
			this.sPackagePath = sPath;
			return true;
		}

		/// <summary>
		/// Recurses depth first and adds a node only for folders (type 0), in the library's order,
		/// which tvMain_AfterSelect relies on.
		/// </summary>
		private void AddFolders(GCFTreeNode pNode)
		{
			uint uiFolder = pNode.GetDirectoryIndex();

			for(uint i = 0; i < Module1.hlFolderGetCount(uiFolder); i++)
			{
				uint uiItem = Module1.hlFolderGetItem(uiFolder, i);

				if(Module1.hlItemGetType(uiItem) == 0)
				{
					GCFTreeNode pChild = new GCFTreeNode(GetItemName(uiItem), 0, uiItem);
					pNode.Nodes.Add(pChild);
					AddFolders(pChild);
				}
			}
		}

		private static string GetItemName(uint uiItem)
		{
			// The library's ANSI name is copied into a new managed string.
			return Marshal.PtrToStringAnsi(Module1.hlItemGetName(uiItem));
		}

		private void mnuFileOpen_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlgOpen = new OpenFileDialog();
			dlgOpen.Filter = "PAK Files (*.pak)|*.pak|All Files (*.*)|*.*";

			// Open runs only after OK, so a cancelled dialog shows nothing.
			if(dlgOpen.ShowDialog(this) == DialogResult.OK && !Open(dlgOpen.FileName))
			{
				MessageBox.Show("Error opening " + dlgOpen.FileName + ": it is no package.", "GCFScape", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void tvMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Every node in tvMain is a GCFTreeNode, since Open and AddFolders add nothing else.
			GCFTreeNode pNode = (GCFTreeNode)e.Node;
			uint uiFolder = pNode.GetDirectoryIndex();
			// Walks pNode's children in step with the folders met. For example, the items file,
			// folder, folder link to child nodes 0 and then 1.
			int iFolder = 0;

			// Stops the list from repainting for each added row.
			this.lvMain.BeginUpdate();
			this.lvMain.Items.Clear();
			for(uint i = 0; i < Module1.hlFolderGetCount(uiFolder); i++)
			{
				uint uiItem = Module1.hlFolderGetItem(uiFolder, i);
				// Folder rows show their item count as size and reuse the existing tree node; file
				// rows get a node of their own to carry their item index.
				int iType = Module1.hlItemGetType(uiItem);
				string sName = GetItemName(uiItem);

				// Folders come in the same order as pNode's child nodes.
				if(iType == 0)
					this.lvMain.Items.Add(new GCFListViewItem(sName, iType, (int)Module1.hlFolderGetCount(uiItem), (GCFTreeNode)pNode.Nodes[iFolder++]));
				else
					this.lvMain.Items.Add(new GCFListViewItem(sName, iType, (int)Module1.hlFileGetSize(uiItem), new GCFTreeNode(sName, iType, uiItem)));
			}
			this.lvMain.EndUpdate();
		}

		private void lvMain_DoubleClick(object sender, System.EventArgs e)
		{
			// Acts only on a single selection. A folder selects its tree node, which refills the
			// list; a file does nothing.
			if(this.lvMain.SelectedItems.Count == 1)
			{
				GCFListViewItem pItem = (GCFListViewItem)this.lvMain.SelectedItems[0];

				if(pItem.GetListViewItemType() == 0)
				{
					this.tvMain.SelectedNode = pItem.GetTreeNode();
				}
			}
		}

		/// <summary>
		/// Writes the list's selected items, or the selected folder when none is selected, under
		/// sFolder, one item at a time, until Abort is pressed; what was extracted stays.
		/// </summary>
		public void Extract(string sFolder)
		{
			// Indices are gathered first because DoEvents below lets the selection change during
			// the loop.
			ArrayList pItems = new ArrayList();
			foreach(GCFListViewItem pItem in this.lvMain.SelectedItems)
				pItems.Add(pItem.GetDirectoryIndex());
			if(pItems.Count == 0 && this.tvMain.SelectedNode != null)
				pItems.Add(((GCFTreeNode)this.tvMain.SelectedNode).GetDirectoryIndex());

			// One step per entry, so a whole folder counts as one step; with nothing selected
			// anywhere, the window just opens and closes.
			BeginProgress((uint)pItems.Count);
			for(int i = 0; i < pItems.Count && !this.bAbort; i++)
			{
				// Whether existing files are overwritten follows the HL_OVERWRITE_FILES option.
				Module1.hlItemExtract((uint)pItems[i], sFolder);
				this.pAbort.Update((uint)(i + 1));
				// Lets the Abort click run between items; the loop condition then sees bAbort.
				Application.DoEvents();
			}
			EndProgress();
		}

		/// <summary>
		/// Validates every file of the package (hiding ContainerControl.Validate) and answers how many
		/// are whole and the names of those that are not.
		/// </summary>
		public new string Validate()
		{
			// Item indices run from 0 to the package's item count, so both loops visit every item
			// and skip folders (type 0).
			uint uiItems = Module1.hlPackageGetItemCount(), uiFiles = 0, uiDone = 0, uiWhole = 0;
			string sCorrupt = "";

			for(uint i = 0; i < uiItems; i++)
				if(Module1.hlItemGetType(i) != 0)
					uiFiles++;

			// The total counts files only, matching the uiDone steps below.
			BeginProgress(uiFiles);
			for(uint i = 0; i < uiItems && !this.bAbort; i++)
			{
				if(Module1.hlItemGetType(i) == 0)
					continue;

				// Progress within a file arrives through UpdateFileProgress, which asks the
				// library to cancel once bAbort is set.
				bool bWhole = Module1.hlFileValidate(i) != 0;
				// A file cut short by an abort counts as neither whole nor corrupt, so the totals
				// cover only the files that finished.
				if(this.bAbort)
					break;
				if(bWhole)
					uiWhole++;
				else
					sCorrupt += "\n" + GetItemName(i);
				this.pAbort.Update(++uiDone);
			}
			EndProgress();

			// Example: with two files and the second truncated, the result is "1 of 2 files are
			// whole.\n\nCorrupt:\nb.bsp".
			return uiWhole + " of " + uiFiles + " files are whole." + (sCorrupt.Length > 0 ? "\n\nCorrupt:" + sCorrupt : "");
		}

		/// <summary>
		/// Writes the package anew with no gaps between its files and opens it again.
		/// </summary>
		public bool Defragment()
		{
			// There is no BeginProgress here: the first library callback opens the window, and
			// EndProgress closes it even if no callback came.
			bool bDefragmented = Module1.hlPackageDefragment() != 0;
			EndProgress();
			// Only a finished defragmentation closes the package.
			if(bDefragmented)
				Open(this.sPackagePath);
			return bDefragmented;
		}

		private void mnuFileExtract_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlgFolder = new FolderBrowserDialog();

			if(dlgFolder.ShowDialog(this) == DialogResult.OK)
			{
				Extract(dlgFolder.SelectedPath);
			}
		}

		private void mnuFileValidate_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(Validate(), "GCFScape", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void mnuFileDefragment_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(Defragment() ? "The package was defragmented." : "The package was not defragmented.", "GCFScape", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void BeginProgress(uint uiTotal)
		{
			// Reset each time, so an earlier abort does not stop the next operation.
			this.bAbort = false;
			// A fresh window each time; nothing here disposes a previous one, so EndProgress must
			// have closed it.
			this.pAbort = new CAbort(uiTotal);
			this.pAbort.AbortExtraction += new AbortExtractionHandler(this.pAbort_AbortExtraction);
			this.pAbort.Show();
		}

		private void EndProgress()
		{
			// Does nothing when no window is open, as after a defragmentation that never called
			// back.
			if(this.pAbort != null)
			{
				this.pAbort.Dispose();
				this.pAbort = null;
			}
		}

		private void pAbort_AbortExtraction()
		{
			this.bAbort = true;
		}

		/// <summary>
		/// Keeps the window answering while a file is validated, and cancels once Abort was pressed.
		/// </summary>
		internal unsafe void UpdateFileProgress(void* pFile, uint uiBytesExtracted, uint uiBytesTotal, byte* pCancel)
		{
			// Pumps messages so the Abort click can run; writing 1 through pCancel tells the
			// library to stop.
			Application.DoEvents();
			if(this.bAbort)
				*pCancel = 1;
		}

		/// <summary>
		/// Shows a CAbort for all the files on the first call, updates it with the files done, and
		/// cancels once Abort was pressed.
		/// </summary>
		internal unsafe void UpdateDefragmentProgress(HLLib.CDirectoryItem* pFile, uint uiFilesDefragmented, uint uiFilesTotal, ulong uiBytesDefragmented, ulong uiBytesTotal, byte* pCancel)
		{
			// The first call opens the window with the library's file total; later calls only move
			// it on.
			if(this.pAbort == null)
				BeginProgress(uiFilesTotal);
			this.pAbort.Update(uiFilesDefragmented);
			Application.DoEvents();
			if(this.bAbort)
				*pCancel = 1;
		}
	}
}
