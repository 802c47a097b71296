using System;
using System.Collections.Generic;
using UnityEngine;


public class AnimationDebugger : MonoBehaviour
{
	public string State = "Pvp_Bard_Attack";

	protected string LastState;

	public void Start()
	{
		GetComponent<Animator>().Play(State);
		LastState = State;
	}

	public void Update()
	{
		if (State != LastState)
		{
			GetComponent<Animator>().Play(State);
			LastState = State;
		}
	}
}

public class AttackDamageDetails
{
	public bool WasCritical { get; set; }

	public int BaseAmount { get; set; }

	public int FinalAmount { get; set; }

	public float VarianceRoll { get; set; }

	public int AttackerActorId { get; set; }

	public int VictimActorId { get; set; }

	public string StatEffected { get; set; }
}


public class Authentication
{
	public string AccountId { get; set; }

	public string AuthenticationToken { get; set; }

	public string PlatformUserId { get; set; }

	public string ScreenName { get; set; }

	public string PlatformId { get; set; }

	public string DeviceId { get; set; }
}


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
			TextAsset textAsset = bundle.LoadAsset("__listing") as TextAsset;
			if (textAsset != null)
			{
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
