/*
 * Shows a progress window for three steps and expects a 16-pixel icon.
 */
using GCFScape;
using Xunit;

public class CAbortTests
{
	[Fact]
	public void OpensWithItsIcon()
	{
		using(CAbort pAbort = new CAbort(3))
		{
			pAbort.Show();
			Assert.NotNull(pAbort.Icon);
			Assert.Equal(16, pAbort.Icon.Width);
		}
	}
}
