using System;
using System.Drawing;
using System.Windows.Forms;

namespace GCFScape
{
	public class CGCFScape : System.Windows.Forms.Form
	{
		/// <summary>
		/// The window Module1's progress procs forward to; set by the constructor.
		/// </summary>
		public static CGCFScape CurrentInstance = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CGCFScape()
		{
			InitializeComponent();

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
			this.SuspendLayout();
			// 
			// CGCFScape
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Name = "CGCFScape";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "GCFScape";
			this.ResumeLayout(false);

		}

		internal unsafe void UpdateFileProgress(void* pFile, uint uiBytesExtracted, uint uiBytesTotal, byte* pCancel)
		{
		}

		internal unsafe void UpdateDefragmentProgress(HLLib.CDirectoryItem* pFile, uint uiFilesDefragmented, uint uiFilesTotal, ulong uiBytesDefragmented, ulong uiBytesTotal, byte* pCancel)
		{
		}
	}
}
