/*
 * Checks two helpers on their own: that FlexList's sort is stable, and that Platform reads
 * Java-style binary data.
 */
using System.IO;
using Xunit;

public class RuleTests {
	[Fact]
	public void FlexListSortKeepsEqualElementsInOrder() {
		FlexList list = new FlexList();
		foreach (int n in new[] { 3, 9, 3, 1, 9 }) {
			list.Add(new int[] { n, list.Count });
		}
		// Sorts descending by key; equal keys keep their insertion index, so 9:1 stays before 9:4.
		list.Sort((a, b) => ((int[])a)[0] >= ((int[])b)[0]);
		string order = string.Empty;
		for (int i = 0; i < list.Count; i++) {
			order += ((int[])list[i])[0] + ":" + ((int[])list[i])[1] + " ";
		}
		Assert.Equal("9:1 9:4 3:0 3:2 1:3 ", order);
	}

	[Fact]
	public void PlatformReadsJavaData() {
		byte[] data = { 0, 0, 1, 2, 0, 3, (byte)'T', (byte)'u', (byte)'t', 0xff, 0xff, 0xff, 0xfe };
		using (BinaryReader br = new BinaryReader(new MemoryStream(data))) {
			Assert.Equal(258, Platform.ReadJavaInt(br));
			Assert.Equal("Tut", Platform.ReadJavaString(br));
			Assert.Equal(-2, Platform.ReadJavaInt(br));
			// The data is used up, so a further read throws.
			Assert.Throws<EndOfStreamException>(() => Platform.ReadJavaInt(br));
		}
	}
}
