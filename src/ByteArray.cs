/// <summary>
/// Raw bytes for a request body (HTTPRequest.Bytes), e.g. a transaction's JSON or a gzipped string from Zip().
/// </summary>
public class ByteArray
{
	public byte[] Bytes;
}
