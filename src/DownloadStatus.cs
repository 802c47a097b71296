/*
 * A lazily created singleton that follows chosen, uncached HTTP requests as a group. Capture walks
 * HTTPRequest.WaitQueue, wraps each such request in a DownloadInProgress, appends it to URLs, and
 * then calls Update once. Update re-sums completed counts, completed bytes and averaged progress
 * over that list. Reset drops the instance, so the next Instance access starts with an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownloadStatus
{
	private static DownloadStatus m_Instance = null;
	
	public static DownloadStatus Instance {
		get {
			if (m_Instance == null)
			{
				m_Instance = new DownloadStatus();
			}
			return m_Instance;
		}
	}
	
	public bool HasActiveDownloads { get { return DownloadsInProgress > 0; } }
	
	public int BytesProgress;
	public int TotalBytes;
	public int DownloadsInProgress;
	public int DownloadsComplete;
	public float TotalProgress;
	public float ProgressPercentage;
	
	List<DownloadInProgress> URLs = new List<DownloadInProgress>();
	
	public DownloadStatus Update()
	{
		int completed = 0;
		int progress = 0;
		float totalWWWProgress = 0.0f;
		
		foreach (DownloadInProgress inprog in URLs)
		{
			int prev = inprog.TotalBytes;
			
			if (inprog != null
				&& inprog.Chosen != null
				&& inprog.Chosen.m_WWW != null)
			{
				inprog.CheckTotalBytes();
				
				// The running total is adjusted by the change alone, so bytes counted at Capture
				// are not added twice.
				if (inprog.TotalBytes != prev)
				{
					TotalBytes += inprog.TotalBytes - prev;
				}
				
				// Finished means Done or a progress of exactly 1, and only finished entries add
				// their bytes to BytesProgress.
				if (inprog.Chosen.Done
					|| inprog.Chosen.m_WWW.progress == 1)
				{
					totalWWWProgress += 1;
					completed++;
					progress += inprog.TotalBytes;
				}
				else
				{
					totalWWWProgress += inprog.Chosen.m_WWW.progress;
				}
			}
		}
		
		BytesProgress = progress;
		DownloadsComplete = completed;
		
		if (DownloadsInProgress > 0)
		{
			// This gives an average fraction from 0 to 1. For example, with one entry finished and
			// one at 0.5, the result is 1.5 / 2 = 0.75. Entries skipped above still count in the
			// divisor.
			ProgressPercentage = totalWWWProgress / DownloadsInProgress;
		}
		else
		{
			ProgressPercentage = 0.0f;
		}
		
		return this;
	}
	
	public void Capture()
	{
		int total = 0;
		

		foreach (KeyValuePair<string, List<HTTPRequest>> _kv in HTTPRequest.WaitQueue)
		{
			foreach (HTTPRequest cur in _kv.Value)
			{
				if (cur.ChosenOne && !cur.Cached)
				{
					DownloadInProgress inprog = new DownloadInProgress();
					
					inprog.Chosen = cur;
					inprog.CheckTotalBytes();
					inprog.URL = _kv.Key;
					
					total += inprog.TotalBytes;
					
					URLs.Add(inprog);
				}
			}
		}
		
		// Capture appends without clearing URLs, so a second call adds duplicates and this count
		// grows with them.
		DownloadsInProgress = URLs.Count;
		TotalBytes = total;
		
		Update();
	}
	
	public static void Reset()
	{
		m_Instance = null;
	}
}
