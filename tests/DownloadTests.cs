using UnityEngine;
using Xunit;

public class DownloadTests
{
	[Fact]
	public void DownloadProgressCountsTheBundleOnceItIsDone()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			ServiceLocator.CoroutineEngine = new GameObject("Coroutines").AddComponent<CoroutineRunner>();
			DownloadStatus.Reset();
			HTTPRequest request = new HTTPRequest(GameConstants.ASSET_URL + "town.bundle");
			request.AssetBundleRequest = true;
			request.Perform();
			DownloadStatus status = DownloadStatus.Instance;
			status.Capture();
			Assert.True(status.HasActiveDownloads);
			Assert.Equal(0, status.DownloadsComplete);

			GameServerFixture.StepUntil(() => request.Done);
			status.Update();
			Assert.Equal(1, status.DownloadsComplete);
			Assert.Equal(1f, status.ProgressPercentage);
		}
	}
}

public class CoroutineRunner : MonoBehaviour
{
}
