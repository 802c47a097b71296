/// <summary>
/// Raw bytes for a request body (HTTPRequest.Bytes), e.g. a gzipped string from Zip().
/// </summary>
public class ByteArray
{
	public byte[] Bytes;
}
