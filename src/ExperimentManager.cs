/*
 * Stores experiment settings delivered as nested dictionaries and serves them as typed values with
 * caller-supplied defaults. loadExperimentData must run first; each getter logs a fatal message
 * when it has not, but does not stop there. Values are found by experiment name and then
 * attribute, and converted with Convert, so a stored string such as "3" still reads as the int 3.
 */
using System;
using System.Collections.Generic;

	public class ExperimentManager
	{
		/// <summary>
		/// Experiment name, then attribute name, to raw value.
		/// </summary>
		protected Dictionary<string, Dictionary<string,object> > ExperimentData;
		protected bool ExperimentDataLoaded;

		public ExperimentManager()
		{
		}

		public void loadExperimentData(Dictionary<string, object> data)
		{
			// Each load discards earlier data instead of merging.
			ExperimentData = new Dictionary<string, Dictionary<string,object> >();

			// Null input leaves an empty store that still counts as loaded, so every getter then
			// returns its default.
			if( null != data )
			{
				foreach (KeyValuePair<string, object> kvp1 in data)
				{
					string resourceName = kvp1.Key;
					Dictionary<string, object> singleExperimentData = kvp1.Value as Dictionary<string,object>;

					foreach (KeyValuePair<string, object> kvp2 in singleExperimentData)
					{
						string attribName = kvp2.Key;
						GameLog.debug("attribName: " + attribName);
						GameLog.debug("resourceName: " + resourceName);
						if (!ExperimentData.ContainsKey (resourceName))
						{
							ExperimentData[resourceName] = new Dictionary<string, object>();
						}
						// A repeated attribute under one experiment keeps the last value seen.
						ExperimentData[resourceName][attribName] = kvp2.Value;
					}
				}
			}
			ExperimentDataLoaded = true;
		}

		public void BuildExperimentTemplates()
		{
		}

		public bool getBoolValue(string resourceName, string resourceAttrib, bool defaultValue)
		{
			// Logging only; execution continues to the lookup.
			if(!ExperimentDataLoaded)
			{
				GameLog.fatal("Trying to retrieve experiment before player data loaded : " + resourceName);
			}

			// The default is returned unless both the experiment and the attribute exist.
			bool returnVal = defaultValue;
			
			if (ExperimentData.ContainsKey (resourceName) &&
			    ExperimentData[resourceName].ContainsKey(resourceAttrib))
			{
				// Convert.ToBoolean accepts booleans, numbers (non-zero is true) and the strings
				// true and false in any case; other strings throw FormatException.
				returnVal = Convert.ToBoolean( ExperimentData[resourceName][resourceAttrib] );
			}

			return returnVal;
		}
		
		public double getDoubleValue(string resourceName, string resourceAttrib, double defaultValue)
		{
			if(!ExperimentDataLoaded)
			{
				GameLog.fatal("Trying to retrieve experiment  player data loaded : " + resourceName);
			}

			double returnVal = defaultValue;
			
			if (ExperimentData.ContainsKey (resourceName) &&
			    ExperimentData[resourceName].ContainsKey(resourceAttrib))
			{
				returnVal = Convert.ToDouble( ExperimentData[resourceName][resourceAttrib] );
			}
			
			return returnVal;
		}
		
		public int getIntValue(string resourceName, string resourceAttrib, int defaultValue)
		{
			if(!ExperimentDataLoaded)
			{
				GameLog.fatal("Trying to retrieve experiment betfore player data loaded : " + resourceName);
			}

			int returnVal = defaultValue;
			
			if (ExperimentData.ContainsKey (resourceName) &&
			    ExperimentData[resourceName].ContainsKey(resourceAttrib))
			{
				// Convert.ToInt32 rounds fractional values to the nearest even integer, e.g. 2.5
				// becomes 2.
				returnVal = Convert.ToInt32( ExperimentData[resourceName][resourceAttrib] );
			}
			
			return returnVal;
		}
		
		public string getStringValue(string resourceName, string resourceAttrib, string defaultValue)
		{
			if(!ExperimentDataLoaded)
			{
				GameLog.fatal("Trying to retrieve experiment betfore player data loaded : " + resourceName);
			}

			string returnVal = defaultValue;
			
			if (ExperimentData.ContainsKey (resourceName) &&
			    ExperimentData[resourceName].ContainsKey(resourceAttrib))
			{
				returnVal = Convert.ToString( ExperimentData[resourceName][resourceAttrib] );
			}
			
			return returnVal;
		}

		/// <summary>
		/// Read from the experiment's variant attribute; 0 when the experiment or that attribute is
		/// absent.
		/// </summary>
		public int getVariant(string experimentName)
		{
			int returnVal = 0;

			if(!ExperimentDataLoaded)
			{
				GameLog.fatal("Trying to retrieve experiment betfore player data loaded : " + experimentName);
			}
			
			if (ExperimentData.ContainsKey (experimentName) &&
			    ExperimentData[experimentName].ContainsKey("variant"))
			{
				returnVal = Convert.ToInt32( ExperimentData[experimentName]["variant"] );
			}
			
			return returnVal;
		}
		
	}
