/*
 * Builds a name listing for an asset bundle, either from a newline-separated text asset inside the
 * bundle or from the names of loaded objects; Listing is never left null by either factory.
 */
using System.Collections.Generic;
using UnityEngine;

public class BundleContents
{
	public TextAsset RawAsset;

	public List<string> Listing;

	public string UniqueTextAssetName;

	public static BundleContents Load(AssetBundle bundle)
	{
		BundleContents bundleContents = new BundleContents();
		if (bundle != null)
		{
			// A missing entry or a non-text asset makes the cast null, which gives an empty
			// Listing.
			TextAsset textAsset = bundle.LoadAsset("__listing") as TextAsset;
			if (textAsset != null)
			{
				// Split keeps empty parts, so a trailing newline adds a blank last entry.
				bundleContents.Listing = new List<string>(textAsset.text.Split('\n'));
				bundleContents.RawAsset = new TextAsset();
			}
			else
			{
				bundleContents.Listing = new List<string>();
			}
		}
		else
		{
			bundleContents.Listing = new List<string>();
		}
		return bundleContents;
	}

	public static BundleContents Prepare(UnityEngine.Object[] listOfContents)
	{
		BundleContents bundleContents = new BundleContents
		{
			Listing = new List<string>(),
		};
		for (int i = 0; i < listOfContents.Length; i++)
		{
			bundleContents.Listing.Add(listOfContents[i].name);
		}
		return bundleContents;
	}
}
