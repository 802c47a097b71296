/*
 * Receives a JSON environment from the host and copies known settings into static game
 * configuration. Init creates a named GameObject carrying this component. If the environment is
 * already present when LoadEnvironment is called it is applied before the callback runs; otherwise
 * the callback runs at once, and a later ReceiveEnvironment applies the settings without a
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ExternalInterface : MonoBehaviour {
	
	public Callback m_InitCallback;
	
	public static ExternalInterface Init()
	{
		GameObject _externalInterface = new GameObject("ExternalInterface");
		return _externalInterface.AddComponent<ExternalInterface>();
	}

	public void LoadEnvironment(Callback callback)
	{
		m_InitCallback = callback;
		// A host environment that arrived before the load is applied first; either way the
		// callback runs once and is cleared.
		if (Environment != null)
		{
			LoadEnvironmentFromConfig();
			return;
		}
		m_InitCallback = null;
		callback();
	}
	
	public void ReceiveEnvironment(string environmentRaw)
	{
		// A payload that is not a JSON object yields null here.
		Dictionary<string, object> environment = MiniJSON.Json.Deserialize(environmentRaw) as Dictionary<string, object>;
		Environment = environment;
		
		LoadEnvironmentFromConfig();
	}
	
	public void LoadEnvironmentFromConfig()
	{
		// Keys missing from the payload leave the current static values unchanged.
		if (Environment.ContainsKey("ENVIRONMENT"))
		{
			GameEnvironment.ENVIRONMENT = Environment["ENVIRONMENT"] as string;
		}
		if (Environment.ContainsKey("ENABLE_DEV_PANEL"))
		{
			GameConstants.ENABLE_DEV_PANEL = Convert.ToBoolean(Environment["ENABLE_DEV_PANEL"]);
		}
		if (Environment.ContainsKey("BASE_SERVER_URL"))
		{
			GameConstants.BASE_SERVER_URL_OVERRIDE = Environment["BASE_SERVER_URL"] as string;
		}
		if(Environment.ContainsKey("trafficSourceKingdom"))
		{
			GameEnvironment.TrafficKingdom = Environment["trafficSourceKingdom"] as string;
		}
		if(Environment.ContainsKey("trafficSourcePhylum"))
		{
			GameEnvironment.TrafficPhylum = Environment["trafficSourcePhylum"] as string;
		}
		if(Environment.ContainsKey("trafficSourceClass"))
		{
			GameEnvironment.TrafficClass = Environment["trafficSourceClass"] as string;
		}
		if(Environment.ContainsKey("trafficSourceOrder"))
		{
			GameEnvironment.TrafficOrder = Environment["trafficSourceOrder"] as string;
		}
		if (m_InitCallback != null)
		{
			// Cleared after invoking so the callback fires at most once per LoadEnvironment.
			m_InitCallback();
			m_InitCallback = null;
		}
	}

	public void Call(string method, params object[] args)
	{
		
	}

	public Dictionary<string, object> Environment;
}
