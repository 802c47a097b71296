/// <summary>
/// A block of bytes, as compressed text and downloads carry it.
/// </summary>
public class ByteArray
{
	public byte[] Bytes;
}
