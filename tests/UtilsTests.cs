/*
 * Checks the file types looked up in the extension table after BuildExtTable fills it, and the
 * byte, kilobyte and megabyte thresholds of the size text.
 */
using Xunit;

public class UtilsTests
{
	[Fact]
	public void FileTypeTakesTheTextAfterTheLastDot()
	{
		Utils.BuildExtTable();
		Assert.Equal("Half-Life Level", Utils.FileTypeToString("map.bsp"));
		Assert.Equal("XYZ File", Utils.FileTypeToString("a.b.xyz"));
		Assert.Equal("File", Utils.FileTypeToString("readme"));
	}

	[Fact]
	public void FileSizeReadsInBytesKilobytesOrMegabytes()
	{
		Assert.Equal("1023 B", Utils.FileSizeToString(1023));
		Assert.Equal("1 KB", Utils.FileSizeToString(1024));
		Assert.Equal("1 MB", Utils.FileSizeToString(1024 * 1024));
	}
}
