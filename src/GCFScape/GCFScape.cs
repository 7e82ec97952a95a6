/*
 * Shows extraction progress in a dialog the user can abort, and supplies the tree and list items
 * used to browse directory entries. The caller subscribes to AbortExtraction, creates CAbort with
 * the total count, then calls Update with the running count. Clicking Abort raises the event and
 * then closes the form. GCFTreeNode holds a node type and a directory index. GCFListViewItem wraps
 * one such node, reads its directory index through it, and fills its size and type columns from
 * Utils.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace GCFScape
{
	public delegate void AbortExtractionHandler();

	public class CAbort : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnAbort;
		private System.Windows.Forms.Label lblAbort;
		private System.Windows.Forms.ProgressBar proMain;
		/// <summary>
		/// Raised only from the Abort button, so handlers must be attached before the user can
		/// click it.
		/// </summary>
		public event AbortExtractionHandler AbortExtraction;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// uiTotal becomes the bar's maximum, so every count later passed to Update must lie
		/// between 0 and uiTotal.
		/// </summary>
		public CAbort(uint uiTotal)
		{
			InitializeComponent();

			proMain.Minimum = 0;
			proMain.Maximum = (int)uiTotal;
			proMain.Value = 0;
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
			this.btnAbort = new System.Windows.Forms.Button();
			this.lblAbort = new System.Windows.Forms.Label();
			this.proMain = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// btnAbort
			// 
			this.btnAbort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAbort.Location = new System.Drawing.Point(208, 40);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.TabIndex = 0;
			this.btnAbort.Text = "&Abort";
			this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
			// 
			// lblAbort
			// 
			this.lblAbort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAbort.Location = new System.Drawing.Point(8, 40);
			this.lblAbort.Name = "lblAbort";
			this.lblAbort.Size = new System.Drawing.Size(192, 32);
			this.lblAbort.TabIndex = 1;
			this.lblAbort.Text = "Note: On Abort all currently extracted files will remain unchanged.";
			// 
			// proMain
			// 
			this.proMain.Location = new System.Drawing.Point(8, 8);
			this.proMain.Name = "proMain";
			this.proMain.Size = new System.Drawing.Size(272, 24);
			this.proMain.TabIndex = 2;
			// 
			// CAbort
			// 
			this.AcceptButton = this.btnAbort;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 72);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.proMain,
																		  this.lblAbort,
																		  this.btnAbort});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = (System.Drawing.Icon)new System.Resources.ResourceManager("GCFScape.CAbort", System.Reflection.Assembly.GetAssembly(this.GetType())).GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CAbort";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Abort";
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		private void btnAbort_Click(object sender, System.EventArgs e)
		{
			// Handlers run before the form closes.
			raise_AbortExtraction();
			this.Close();
		}

		public void Update(uint uiCount)
		{
			// Sets the bar directly; uiCount outside 0 to the constructor's total is out of the
			// bar's range.
			this.proMain.Value = (int)uiCount;
		}

		protected void raise_AbortExtraction()
		{
			// With no subscribers nothing is raised.
			if(AbortExtraction != null)
				AbortExtraction();
		}
	}

	internal class GCFTreeNode : System.Windows.Forms.TreeNode
	{
		private int TreeNodeType;
		private uint uiDirectoryIndex;

		public GCFTreeNode(string sName, int TreeNodeType, uint uiDirectoryIndex)
			: base(sName)
		{
			this.TreeNodeType = TreeNodeType;
			this.uiDirectoryIndex = uiDirectoryIndex;

			// Type 0 gets distinct normal and selected images (0 and 1); any other type uses image
			// 2 in both states.
			if(TreeNodeType == 0)
			{
				this.ImageIndex = 0;					
				this.SelectedImageIndex = 1;
			}
			else
			{
				this.ImageIndex = 2;		
				this.SelectedImageIndex = 2;
			}
		}

		public int GetTreeNodeType()
		{
			return this.TreeNodeType;
		}

		public uint GetDirectoryIndex()
		{
			return this.uiDirectoryIndex;
		}
	}

	internal class GCFListViewItem : System.Windows.Forms.ListViewItem
	{
		private GCFTreeNode TreeNode;
		private int ListViewItemType;

		public GCFListViewItem(string sName, int ListViewItemType, int iItemSize, GCFTreeNode TreeNode)
			: base(sName)
		{
			this.TreeNode = TreeNode;
			this.ListViewItemType = ListViewItemType;

			// Type 0 shows an item count, e.g. 1 gives "1 Item" and 3 gives "3 Items", plus
			// "Folder"; other types show a formatted size and an extension-based type name.
			if(ListViewItemType == 0)
			{
				this.ImageIndex = 0;
				this.SubItems.Add(iItemSize.ToString() + ((iItemSize != 1) ? " Items" : " Item"));
				this.SubItems.Add("Folder");
			}
			else
			{
				this.ImageIndex	= 2;
				this.SubItems.Add(Utils.FileSizeToString(iItemSize));
				this.SubItems.Add(Utils.FileTypeToString(sName));
			}
		}

		public int GetListViewItemType()
		{
			return this.ListViewItemType;
		}

		/// <summary>
		/// Reads through the wrapped tree node, so TreeNode must not be null.
		/// </summary>
		public uint GetDirectoryIndex()
		{
			return this.TreeNode.GetDirectoryIndex();
		}

		public GCFTreeNode GetTreeNode()
		{
			return this.TreeNode;
		}
	}
}
