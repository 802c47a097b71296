/*
 * Holds one tracked download's URL, request and byte count, which CheckTotalBytes resets to zero.
 */
using UnityEngine;

public class DownloadInProgress
{
	public int TotalBytes;
	public string URL;
	public HTTPRequest Chosen;
	
	public void CheckTotalBytes()
	{
		TotalBytes = 0;
	}
}
