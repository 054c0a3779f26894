using System.IO;
using System.Text;

/// <summary>
/// Reads data written by Java's DataOutputStream: big-endian ints and writeUTF strings.
/// </summary>
public static class Platform {
	public static int ReadJavaInt(BinaryReader br) {
		byte[] b = br.ReadBytes(4);
		if (b.Length < 4) {
			throw new EndOfStreamException();
		}
		return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
	}

	/// <summary>
	/// A two-byte big-endian length followed by that many bytes of (modified) UTF-8.
	/// </summary>
	public static string ReadJavaString(BinaryReader br) {
		byte[] len = br.ReadBytes(2);
		if (len.Length < 2) {
			throw new EndOfStreamException();
		}
		int n = (len[0] << 8) | len[1];
		byte[] data = br.ReadBytes(n);
		if (data.Length < n) {
			throw new EndOfStreamException();
		}
		return Encoding.UTF8.GetString(data);
	}
}
