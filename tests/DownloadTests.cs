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

			GameServerFixture.StepUntil(() => request.Done);
			status.Update();
			Assert.Equal(1, status.DownloadsComplete);
			Assert.Equal(1f, status.ProgressPercentage);
		}
	}
}

public class BundleListingTests
{
	[Fact]
	public void ABundleListsItsContentsAndAMissingBundleListsNothing()
	{
		string path = System.IO.Path.GetTempFileName();
		System.IO.File.WriteAllText(path, "town_a\ntown_b");
		BundleContents contents = BundleContents.Load(AssetBundle.CreateFromFile(path));
		Assert.Equal(new[] { "town_a", "town_b" }, contents.Listing);
		Assert.Empty(BundleContents.Load(null).Listing);
		System.IO.File.Delete(path);
	}
}

public class CoroutineRunner : MonoBehaviour
{
}
