using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UtilityTests
{
	[Fact]
	public void GameTimeProjectsServerTimeAndFormatsDurations()
	{
		GameTime time = new GameTime();
		Assert.Throws<System.Exception>(() => time.projectedServerTimeInMilliseconds);
		time.updateTimers();
		time.serverAbsoluteTimeInMilliseconds = 5000000;
		time.updateTimers();
		Assert.InRange(time.projectedServerTimeInMilliseconds, 5000000, 5001000);
		Assert.Equal("1d 1h ", time.SecondsToDhmsFormat(90061));
		Assert.Equal("1h 0m ", time.SecondsToDhmsFormat(3605));
		Assert.Equal("", time.SecondsToDhmsFormat(0));
	}

	[Fact]
	public void TickTimerCountsDownOnServerTime()
	{
		ServiceLocator.time = new GameTime();
		ServiceLocator.time.updateTimers();
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = 1000000;
		ServiceLocator.time.updateTimers();
		TickTimer timer = new TickTimer { Duration = 60 };
		timer.Start();
		Assert.False(timer.IsComplete);
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = 1000000 + 61000;
		ServiceLocator.time.updateTimers();
		Assert.True(timer.IsComplete);
	}

	[Fact]
	public void SafeReadsFallBackToDefaults()
	{
		Dictionary<string, object> data = new Dictionary<string, object> { { "n", 3L }, { "s", "x" }, { "b", true } };
		Assert.Equal(3, data.SafeGetInt("n"));
		Assert.Equal(7, data.SafeGetInt("missing", 7));
		Assert.Equal(0, data.SafeGetDouble("missing"));
		Assert.Equal("x", data.SafeGetString("s"));
		Assert.Null(data.SafeGetString("missing"));
		Assert.True(data.SafeGetBool("b"));
	}

	[Fact]
	public void SparseArrayReadsDefaultsAndShiftsOnInsert()
	{
		SparseFloatArray array = new SparseFloatArray { Size = 10, DefaultValue = 1.5f };
		array[2] = 4f;
		array[5] = 6f;
		Assert.Equal(1.5f, array[3]);
		array.Insert(2, 9f);
		Assert.Equal(9f, array[2]);
		Assert.Equal(4f, array[3]);
		Assert.Equal(6f, array[6]);
		Assert.Throws<System.IndexOutOfRangeException>(() => array[11]);
	}

	[Fact]
	public void SeriesEmailAndStringHelpers()
	{
		Assert.Equal("e_hero", Series.GetSeriesId("e_hero_12"));
		Assert.Equal("", Series.GetSeriesId("e_hero_gold"));
		Assert.Equal("", Series.GetSeriesId(null));
		Assert.True(RegexUtilities.IsValidEmail("a.b@example.com"));
		Assert.False(RegexUtilities.IsValidEmail("a.b@"));
		Assert.Equal("ui", "ui:icon:x".GetBundleName());
		Assert.Equal("icon", "ui:icon:x".GetAssetName());
		Assert.Null("plain".GetAssetName());
		Assert.Equal(5, "ab[color]cde".getLengthNoMacros());
		Assert.Equal("a-b-c", "a_b-c".ReplaceFirst("_", "-"));
		using (System.IO.MemoryStream zipped = new System.IO.MemoryStream("hello".Zip().Bytes))
		using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(zipped, System.IO.Compression.CompressionMode.Decompress))
		using (System.IO.StreamReader reader = new System.IO.StreamReader(gz))
		{
			Assert.Equal("hello", reader.ReadToEnd());
		}
	}
}
