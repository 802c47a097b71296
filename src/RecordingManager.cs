/// <summary>
/// Battle video recording. This build has no screen recorder, so recording is never available:
/// a fight asked to be recorded starts at once, and there is never a video to share.
/// </summary>
public class RecordingManager
{
	public bool IsRecordingFunctionalityAvailable { get { return false; } }

	public bool HasPendingRecordingAvailable { get { return false; } }

	public void BeginRecording(Callback onStarted)
	{
		if (onStarted != null)
		{
			onStarted();
		}
	}

	public void StopRecording()
	{
	}

	public void FlushPendingVideo()
	{
	}

	public void PromptShare()
	{
	}
}
