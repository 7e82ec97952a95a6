/*
 * Runs the entry point with null arguments and closes the first open form on each idle pass. It
 * expects exit code 0, with no form other than the main window ever shown.
 */
using System;
using System.Windows.Forms;
using GCFScape;
using Xunit;

public class Module1Tests
{
	[Fact]
	public unsafe void WinMainOpensTheMainWindowWithNoVersionDialog()
	{
		bool bDialog = false;
		EventHandler pIdle = delegate
		{
			foreach(Form pForm in Application.OpenForms)
			{
				bDialog |= !(pForm is CGCFScape);
				pForm.Close();
				break;
			}
		};
		Application.Idle += pIdle;
		try
		{
			Assert.Equal(0, Module1.WinMain(null, null, null, 0));
		}
		finally
		{
			Application.Idle -= pIdle;
		}
		Assert.False(bDialog);
	}
}
