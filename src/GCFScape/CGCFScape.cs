using System;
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

		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuFileOpen;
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

			Utils.BuildExtTable();
			CurrentInstance = this;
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
			this.tvMain = new System.Windows.Forms.TreeView();
			this.lvMain = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuFile});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuFileOpen});
			this.mnuFile.Text = "&File";
			// 
			// mnuFileOpen
			// 
			this.mnuFileOpen.Index = 0;
			this.mnuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mnuFileOpen.Text = "&Open...";
			this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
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
			this.lvMain.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.chName,
																					 this.chSize,
																					 this.chType});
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
			this.chSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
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
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lvMain,
																		  this.tvMain});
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
			if(Module1.hlPackageOpen(sPath) == 0)
			{
				return false;
			}

			GCFTreeNode pRoot = new GCFTreeNode(System.IO.Path.GetFileName(sPath), 0, 0);
			AddFolders(pRoot);

			this.lvMain.Items.Clear();
			this.tvMain.Nodes.Clear();
			this.tvMain.Nodes.Add(pRoot);
			this.tvMain.SelectedNode = pRoot;
			return true;
		}

		/// <summary>
		/// Adds a tree node for each folder below pNode's folder, all levels.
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
			return Marshal.PtrToStringAnsi(Module1.hlItemGetName(uiItem));
		}

		private void mnuFileOpen_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlgOpen = new OpenFileDialog();
			dlgOpen.Filter = "PAK Files (*.pak)|*.pak|All Files (*.*)|*.*";

			if(dlgOpen.ShowDialog(this) == DialogResult.OK && !Open(dlgOpen.FileName))
			{
				MessageBox.Show("Error opening " + dlgOpen.FileName + ": it is no package.", "GCFScape", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Lists the selected folder's children: a folder with its child count and its own tree node,
		/// a file with its size and a tree node of the file type.
		/// </summary>
		private void tvMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			GCFTreeNode pNode = (GCFTreeNode)e.Node;
			uint uiFolder = pNode.GetDirectoryIndex();
			int iFolder = 0;

			this.lvMain.BeginUpdate();
			this.lvMain.Items.Clear();
			for(uint i = 0; i < Module1.hlFolderGetCount(uiFolder); i++)
			{
				uint uiItem = Module1.hlFolderGetItem(uiFolder, i);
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
			if(this.lvMain.SelectedItems.Count == 1)
			{
				GCFListViewItem pItem = (GCFListViewItem)this.lvMain.SelectedItems[0];

				if(pItem.GetListViewItemType() == 0)
				{
					this.tvMain.SelectedNode = pItem.GetTreeNode();
				}
			}
		}

		internal unsafe void UpdateFileProgress(void* pFile, uint uiBytesExtracted, uint uiBytesTotal, byte* pCancel)
		{
		}

		internal unsafe void UpdateDefragmentProgress(HLLib.CDirectoryItem* pFile, uint uiFilesDefragmented, uint uiFilesTotal, ulong uiBytesDefragmented, ulong uiBytesTotal, byte* pCancel)
		{
		}
	}
}
