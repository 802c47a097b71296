/*
 * Shows the map owner's heroes on the town map as animated rigs and keeps each one wandering along
 * short random tile paths. ActiveRigs and RigPaths share the hero key. A rig added by AddRig gets
 * its first path from AttemptNewPath in its RigComponent load callback. After that it alternates
 * between occasional idle animations and one-tile tweened moves. Each move tween names
 * OnPickNextAction on the rig object as its completion message. A rig for which no path can be
 * found is removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles the random display and movement of rigs, AKA town heroes 
/// </summary>
public class MapRigsManager 
{
	public const string MAP_ACTION_MOVE = "MoveTo";
	public const string MAP_ACTION_IDLE = "Idle";
	public const string MAP_ACTION_LEAVE = "Leave";
	/* Doing nothing */
	public const string MAP_ACTION_NONE = "None";

	/// <summary>
	/// Static, so when the constructor lowers it to 5 on a low-memory device, every instance shares
	/// the lowered cap.
	/// </summary>
	public static int MAX_RIGS_ON_MAP = 20;
	private const int MIN_PATH_LENGTH = 4;
	/// <summary>
	/// Retry cap shared by the fixture search in AttemptNewPath and the fallback path searches.
	/// </summary>
	private const int MAX_PATH_GENERATE_ATTEMPTS = 100;
	/// <summary>
	/// When false, GetInitialTravelPath turns a random 0 into -1, so only the descending x and y
	/// scans ever run.
	/// </summary>
	public bool SEARCH_MULTI_DIRECTIONAL = false;
	public int SEARCH_RADIUS = 4;
	/// <summary>
	/// Added to tile positions when a rig is placed, and subtracted before a rig position is
	/// converted back to a tile in TweenToNextPosition.
	/// </summary>
	public static Vector3 RIG_OFFSET = new Vector3(61.5f, 63f, 0);

	public Dictionary<string, JuiceboxCharacterController> ActiveRigs;
	/// <summary>
	/// Remaining tiles per rig, consumed from the front. Index 0 is the next tile to step to.
	/// </summary>
	public Dictionary<string, List<Vector2>> RigPaths;

	protected MapScene MapScene;
	/// <summary>
	/// requestedRigs holds the capped hero count from RefreshHeroes. loadedRigs is incremented by
	/// each rig's load callback.
	/// </summary>
	protected int requestedRigs;
	protected int loadedRigs;
	public Player MapOwner;
	public Map Map;
	public bool isReadOnly;
	
	protected bool RigsVisible = true; 

	public MapRigsManager(MapScene scene, Map map, Player player, bool isReadOnly)
	{
		if(GameConstants.IS_LOW_MEM_DEVICE)
		{
			MAX_RIGS_ON_MAP = 5;
		}
		this.isReadOnly = isReadOnly;
		this.Map = map;
		this.MapOwner = player;
		ActiveRigs = new Dictionary<string, JuiceboxCharacterController>();
		RigPaths = new Dictionary<string, List<Vector2>>();
		MapScene = scene;
	}

	public void Clear()
	{
		// Keys are copied first because RemoveRig changes ActiveRigs, and changing a dictionary
		// while enumerating it throws.
		List<string> rigsToRemove = new List<string>();
		foreach(KeyValuePair<string, JuiceboxCharacterController> pair in ActiveRigs)
		{
			rigsToRemove.Add(pair.Key);
		}

		foreach(string key in rigsToRemove)
			RemoveRig(key);
	}

	public void SetInteractive(bool enable)
	{
		foreach(JuiceboxCharacterController rig in ActiveRigs.Values)
		{
			if(rig.gameObject.HasComponent<InteractionController>())
				rig.gameObject.GetComponent<InteractionController>().SetInteractive(enable);
		}
	}

	public void RefreshHeroes()
	{
		RigsVisible = true;
		foreach(KeyValuePair<string, JuiceboxCharacterController> pair in ActiveRigs)
		{
			pair.Value.FadeIn(0.2f);
		}
		// Heroes beyond the cap get no rig. For example, with 8 heroes on a low-memory device,
		// only the first 5 enumerated that have no rig yet are added.
		requestedRigs = Math.Min(MapOwner.Heroes.Count, MAX_RIGS_ON_MAP);
		foreach(KeyValuePair<string, EntityPersistentData> pair in MapOwner.Heroes)
		{
			//if rig is currently displayed, check path
			if(ActiveRigs.ContainsKey(pair.Key))
			{
				GameObject rig = ActiveRigs[pair.Key].gameObject;
				// A rig standing on an occupied tile, or with any occupied tile left on its path,
				// is given a fresh path near a random fixture.
				if(!IsCurrentPathValid(pair.Key))
				{
					AttemptNewPath(pair.Key);
				}
			} 
			//if not displayed, create
			else if(ActiveRigs.Count < MAX_RIGS_ON_MAP)
			{
				AddRig(pair.Key, pair.Value);
			}
		}
	}

	public void AddRig(string key, EntityPersistentData heroData) 
	{
		// Unknown template ids, and templates whose AssetComponent names no rig, are skipped
		// without adding anything.
		GameObject heroEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);

		if(heroEntityTemplate != null)
		{
			AssetComponent assetComponent = heroEntityTemplate.GetComponent<AssetComponent>();
			if(!String.IsNullOrEmpty(assetComponent.Rig))
			{
				JuiceboxCharacterController jcc = JuiceboxCharacterController.LoadCharacter(assetComponent);
				GameObject rig = jcc.gameObject;
				// Parented under the map scene and scaled to 0.6. TweenToNextPosition later flips
				// the sign of the x scale to match walk direction.
				MapScene.gameObject.AddChild(rig);
				rig.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				ActiveRigs[key] = jcc;
				ActiveRigs[key].Register(key, this);

				RigComponent rigComponent = rig.AddComponent<RigComponent>();
				// Until this callback runs, RigPaths has no entry for the key, which
				// IsCurrentPathValid treats as valid. The callback starts the first path and
				// counts the rig as loaded.
				rigComponent.Init(heroData, "TownIdle", delegate() 
				                  	{
										AttemptNewPath(key);
				                  		loadedRigs++;
				                  	});

				InteractionController interactionController = rig.AddComponent<InteractionController>();
				interactionController.InitRig(heroData, isReadOnly);
			}
		}
	}
	
	/// <summary>
	/// Overload keyed by template id alone. It skips the rig-name check, parenting, scaling and
	/// extra components, and starts a path immediately.
	/// </summary>
	public void AddRig(string key, string entityTemplateId) 
	{
		GameObject heroEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);

		if(heroEntityTemplate != null)
		{
			AssetComponent assetComponent = heroEntityTemplate.GetComponent<AssetComponent>();
			JuiceboxCharacterController jcc = JuiceboxCharacterController.LoadCharacter(assetComponent);
			GameObject rig = jcc.gameObject;
			ActiveRigs[key] = rig.GetComponent<JuiceboxCharacterController>();
			ActiveRigs[key].Register(key, this);
			AttemptNewPath(key);
		}
	}

	public void RemoveRig(string key) 
	{
		// The key must be in ActiveRigs, because the indexer throws KeyNotFoundException
		// otherwise.
		GameObject rig = ActiveRigs[key].gameObject;
		UnityEngine.Object.Destroy(rig);
		ActiveRigs.Remove(key);
		if (RigPaths.ContainsKey(key)) 
		{
			RigPaths.Remove(key);
		}
	}

	public bool IsCurrentPathValid(string entityId)
	{
		//Check if this tile is already being used
		if(Map.IsTileOccupied(ActiveRigs[entityId].XPos, ActiveRigs[entityId].YPos))
		{
			return false;
		}

		//check if the next steps is valid
		List<Vector2> travelPath;
		if(!RigPaths.TryGetValue(entityId, out travelPath) || travelPath == null)
		{
			// The rig is still loading; its load callback starts the path.
			return true;
		}
		foreach(Vector2 v in travelPath)
		{
			if(Map.IsTileOccupied((int)v.x, (int)v.y))
			{
				return false;
			}
		}

		return true;
	}

	public void AttemptNewPath(string entityId)
	{
		GameObject rig = ActiveRigs[entityId].gameObject;
		// Each attempt searches around a random fixture. The first success stops any running move
		// tween, snaps the rig to the path's first tile and picks its next action. If every
		// attempt fails, the rig is removed.
		for (int i = 0; i < MAX_PATH_GENERATE_ATTEMPTS; ++i)
		{
			List<Vector2> travelPath = GetInitialTravelPath();
			if (travelPath != null)
			{
				// Uses the same name TweenToNextPosition gives its MoveTo, so the old move stops
				// before the rig is placed on the new path.
				iTween.StopByName(rig, "MoveRig" + entityId);
				RigPaths[entityId] = travelPath;
				SetToNextPosition(entityId);
				PickNextActionForHero(entityId);
				return;
			}
		}
		GameLog.debug("COULD NOT CREATE PATH FOR:" + entityId);
		RemoveRig(entityId);
	}

	public void PickNextActionForHero(string entityId)
	{
		// Only rigs with a RigComponent can idle. A small random chance plays an idle animation
		// and chooses again once it completes. Otherwise the hero walks one tile.
		if (Util.Rand(1, 25) == 1 && ActiveRigs[entityId].gameObject.HasComponent<RigComponent>())
		{
			ActiveRigs[entityId].gameObject.GetComponent<RigComponent>().PlayRandomIdleAnimation();	
			ActiveRigs[entityId].gameObject.GetComponent<RigComponent>().OnAnimationCompleteCallback = delegate()
			{
				PickNextActionForHero(entityId);
			};
		}
		else 
		{
			TweenToNextPosition(entityId);
		}
	}

	/// <summary>
	/// Moves the rig to the next path tile instantly, without a tween. An empty path is refilled
	/// from the rig's current tile: first with modifiers (2, 1), then with up to
	/// MAX_PATH_GENERATE_ATTEMPTS tries at (3, 0). If all of these fail, the rig is removed.
	/// </summary>
	protected void SetToNextPosition(string entityId)
	{
		int i = 0;
		if(RigPaths[entityId].Count == 0)
		{
			int x = 0;
			int y = 0;
			
			MapScene.GetTileFracAtPosition(ActiveRigs[entityId].transform.position, out x, out y);
			
			RigPaths[entityId] = GetTravelPath(x, y, 2, 1);
			if(RigPaths[entityId] == null)
			{
				for(; i < MAX_PATH_GENERATE_ATTEMPTS; ++i) 
				{
					RigPaths[entityId] = GetTravelPath(x, y, 3, 0);
					if (RigPaths[entityId] != null) 
					{
						break;
					}
				}
				
				if(RigPaths[entityId] == null) 
				{
					RemoveRig(entityId);
					return;
				}
			}
		}
		Vector2 vect = RigPaths[entityId][0];
		RigPaths[entityId].RemoveAt(0);
		Vector3 newPos = MapScene.GetTilePosition(vect.x, vect.y);
		Vector3 temp = MapScene.GetTilePosition(vect.x + 1, vect.y);
		// Depth comes from the screen position of the tile to the right: z = x / 1000 - (10000 -
		// y) / 10. For example, temp = (500, 2000) gives 0.5 - 800 = -799.5. A smaller y gives a
		// more negative z, and x adds only a fraction to separate tiles in the same row.
		newPos.z = temp.x / 1000f + (10000f - temp.y) / -10f;
		
		ActiveRigs[entityId].transform.position = newPos + RIG_OFFSET;
		// XPos and YPos hold the logical tile, apart from the offset world position.
		ActiveRigs[entityId].XPos = (int)vect.x;
		ActiveRigs[entityId].YPos = (int)vect.y;
	}
	
	/// <summary>
	/// Walks the rig one tile with a linear iTween move lasting TownWalkSpeed.
	/// </summary>
	protected void TweenToNextPosition(string entityId)
	{
		Vector3 offset = Vector3.zero;
		bool hasRigComponent = ActiveRigs[entityId].gameObject.HasComponent<RigComponent>();
		if (!ActiveRigs[entityId].IsLoaded && hasRigComponent)
		{
			// While the rig has a RigComponent but is not yet loaded, the target is shifted by
			// minus the x of the bone_shader world position.
			offset = new Vector3(ActiveRigs[entityId].GetWorldPosition("bone_shader").x, 0f);
		}
		
		int x = 0;
		int y = 0;
		int i = 0; 
		MapScene.GetTileFracAtPosition(ActiveRigs[entityId].transform.position - RIG_OFFSET, out x, out y);
		if (RigPaths[entityId].Count == 0 || RigPaths[entityId] == null)
		{
			RigPaths[entityId] = GetTravelPath(ActiveRigs[entityId].XPos, ActiveRigs[entityId].YPos, 2, 1);
			if (RigPaths[entityId] == null || RigPaths[entityId].Count == 0)
			{
				for (; i < MAX_PATH_GENERATE_ATTEMPTS; ++i) 
				{
					RigPaths[entityId] = GetTravelPath(ActiveRigs[entityId].XPos, ActiveRigs[entityId].YPos, 3, 0);
					if (RigPaths[entityId] != null) 
					{
						break;
					}
				}
				
				if (RigPaths[entityId] == null) 
				{
					RemoveRig(entityId);
					return;
				}
			}
			// A rebuilt path starts with the rig's own tile, so that entry is dropped before the
			// next step is taken.
			RigPaths[entityId].RemoveAt(0);
		}
		
		Vector2 vect = RigPaths[entityId][0];
		RigPaths[entityId].RemoveAt(0);
		Vector3 newPos = MapScene.GetTilePosition(vect.x, vect.y);
		Vector3 temp = MapScene.GetTilePosition(vect.x + 1, vect.y);
		newPos.z = temp.x / 1000f + (10000f - temp.y) / -10f;

		// An x step uses the mirrored scale and a y step uses the normal scale. The two x branches
		// differ only in front or back walk animation. If both coordinates change, the y branches
		// run last and decide.
		if (hasRigComponent)
		{
			if ((int)vect.x < ActiveRigs[entityId].XPos)
			{
				ActiveRigs[entityId].transform.localScale = new Vector3(-0.6f, 0.6f, 1f);
				ActiveRigs[entityId].gameObject.GetComponent<RigComponent>().PlayFrontWalkAnimation();
			}
			if ((int)vect.x > ActiveRigs[entityId].XPos)
			{
				ActiveRigs[entityId].transform.localScale = new Vector3(-0.6f, 0.6f, 1f);
				ActiveRigs[entityId].gameObject.GetComponent<RigComponent>().PlayBackWalkAnimation();
			}
			if ((int)vect.y > ActiveRigs[entityId].YPos)
			{
				ActiveRigs[entityId].transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				ActiveRigs[entityId].gameObject.GetComponent<RigComponent>().PlayFrontWalkAnimation();
			}
			if ((int)vect.y < ActiveRigs[entityId].YPos)
			{
				ActiveRigs[entityId].transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				ActiveRigs[entityId].gameObject.GetComponent<RigComponent>().PlayBackWalkAnimation();
			}
		}
		// The logical tile is updated when the tween starts, so IsCurrentPathValid checks the
		// destination while the rig is still moving.
		ActiveRigs[entityId].XPos = (int)vect.x;
		ActiveRigs[entityId].YPos = (int)vect.y;
		float timeToWalk = ActiveRigs[entityId].TownWalkSpeed;
		
		iTween.StopByName(ActiveRigs[entityId].gameObject, "MoveRig" + entityId);							
		// On arrival, iTween sends OnPickNextAction to the rig object, which continues the walk
		// loop.
		iTween.MoveTo(ActiveRigs[entityId].gameObject, 
			iTween.Hash("name", "MoveRig" + entityId, "time", timeToWalk, "position", newPos + RIG_OFFSET - offset, "easetype", "linear", "oncompletetarget", 
               ActiveRigs[entityId].gameObject, "oncomplete", "OnPickNextAction"));
	}

	public void OnRigClick(string eId)
	{
		StopRig(eId);
	}
		
	public void StopRig(string eId)
	{
		if (!ActiveRigs.ContainsKey(eId)) 
		{
			return;
		}
		// Stops every iTween on the rig, not only the move. ResumeWalk restarts walking through
		// PickNextActionForHero. Unknown keys are ignored.
		iTween.Stop(ActiveRigs[eId].gameObject);
	}

	public void ResumeWalk(string eId)
	{
		PickNextActionForHero(eId);
	}

	protected List<Vector2> GetInitialTravelPath()
	{
		List<Vector2> arr = new List<Vector2>();
		// With no fixtures, Range(0, 0) returns 0, the loop never runs and null is returned, so
		// the caller's retries run out.
		int idx = UnityEngine.Random.Range(0, Map.Fixtures.Count);
		int count = 0;
		foreach(KeyValuePair<string, EntityPersistentData> pair in Map.Fixtures)
		{
			if(count == idx)
			{
				GameObject townObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(pair.Value.EntityTemplateId);
				// Fixtures with an ExcavateComponent are skipped by moving idx to the following
				// fixture. When the skipped fixture is the last one, the loop ends and null is
				// returned.
				if(townObject.HasComponent<ExcavateComponent>())
				{
					if(idx == Map.Fixtures.Count - 1)
					{
						idx = 0;
						count = 0;
						continue;
					}
					idx++;
					continue;
				}

				int xAdded = UnityEngine.Random.Range(0, 2);
				int yAdded = UnityEngine.Random.Range(0, 2);
				if(!SEARCH_MULTI_DIRECTIONAL)
				{
					if(xAdded == 0) xAdded = -1;
					if(yAdded == 0) yAdded = -1;
				}
								
				// Scan ranges are asymmetric. Ascending runs from pos - R up to pos + 2R - 1, and
				// descending runs from pos + R down to pos - 2R + 1. With R = 4 and a fixture at x
				// = 10, descending x goes from 14 down to 3. Each start tile asks GetTravelPath
				// for a path with both modifiers set to 0.
				if(xAdded == 0)
				{
					for(int xEval = pair.Value.Fixture.XPos - SEARCH_RADIUS; xEval < pair.Value.Fixture.XPos + (SEARCH_RADIUS * 2); xEval++)
					{
						if(yAdded == 0)
						{
							for(int yEval = pair.Value.Fixture.YPos - SEARCH_RADIUS; yEval < pair.Value.Fixture.YPos + (SEARCH_RADIUS * 2); yEval++)
							{
								arr = GetTravelPath(xEval, yEval, 0, 0);
								if(arr != null)
								{
									return arr;								
								}
							}
						}
						else
						{
							for(int yEval = pair.Value.Fixture.YPos + SEARCH_RADIUS; yEval > pair.Value.Fixture.YPos - (SEARCH_RADIUS * 2); yEval--)
							{
								arr = GetTravelPath(xEval, yEval, 0, 0);
								if(arr != null)
								{
									return arr;								
								}
							}
						}
					}
				}
				else
				{
					for(int xEval = pair.Value.Fixture.XPos + SEARCH_RADIUS; xEval > pair.Value.Fixture.XPos - (SEARCH_RADIUS * 2); xEval--)
					{
						if(yAdded == 0)
						{
							for(int yEval = pair.Value.Fixture.YPos - SEARCH_RADIUS; yEval < pair.Value.Fixture.YPos + (SEARCH_RADIUS * 2); yEval++)
							{
								arr = GetTravelPath(xEval, yEval, 0, 0);
								if(arr != null)
								{
									return arr;
								}
							}
						}
						else
						{
							for(int yEval = pair.Value.Fixture.YPos + SEARCH_RADIUS; yEval > pair.Value.Fixture.YPos - (SEARCH_RADIUS * 2); yEval--)
							{
								arr = GetTravelPath(xEval, yEval, 0, 0);
								if(arr != null)
								{
									return arr;								
								}
							}
						}
					}
				}
				// Advancing both counters keeps count equal to idx, so if this fixture yields
				// nothing, the next one is searched too.
				idx++;
				count++;
			}
			else
			{
				count++;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds layers of tiles as "x,y" strings. tileChart[i] holds the unoccupied tiles added at
	/// step i from (x, y), moving in the four orthogonal directions. It then picks a random tile
	/// from the last layer and walks back one layer at a time to form a path. Returns null when the
	/// start is occupied, the last layer is empty, or the walk back finds no usable neighbour.
	/// </summary>
	protected List<Vector2> GetTravelPath(int x, int y, int floorMod, int ceilMod)
	{
		List<Vector2> path = new List<Vector2>();
		// The modifiers widen the step count around MIN_PATH_LENGTH. For example, (2, 1) calls
		// Rand(2, 5), and (0, 0) calls Rand(4, 4).
		int steps = Util.Rand(MIN_PATH_LENGTH - floorMod, MIN_PATH_LENGTH + ceilMod);

		//First check if the tile is occupied
		if(Map.IsTileOccupied(x, y) == false)
		{
			int i = 0;
			
			Dictionary<int, List<string>> tileChart = new Dictionary<int, List<string>>();
			List<string> attempts = new List<string>();
			
			tileChart[i] = new List<string>();
			// Layer 0 is the start tile alone, and i is 1 after this line.
			tileChart[i++].Add(x + "," + y);
			
			for(; i <= steps; ++i)
			{
				tileChart[i] = new List<string>();
				foreach(string prevCoords in tileChart[i-1]) //Generate for each cell in last step
				{
					string[] array = prevCoords.Split(new String[]{","}, StringSplitOptions.None);
					int compareX = int.Parse(array[0]);
					int compareY = int.Parse(array[1]);
					// z takes -1 and then +1, so each pass tries one horizontal and one vertical
					// neighbour, covering all four.
					for(int z = -1; z <= 1; z += 2)
					{
						string potential = (compareX + z) + "," + compareY;
						if(!tileChart[i - 1].Contains(potential) && 
						   !tileChart[i].Contains(potential) && 
						   !Map.IsTileOccupied(compareX + z, compareY))
						{
							for(int j = 0; j < i; ++j)
							{
								if(!tileChart[j].Contains(potential))
								{
									tileChart[i].Add(potential);
								}
							}
						}
						
						potential = compareX + "," + (compareY + z);
						if(!tileChart[i - 1].Contains(potential) && 
						   !tileChart[i].Contains(potential) &&
						   !Map.IsTileOccupied(compareX, compareY + z))
						{
							for(int j = 0; j < i; ++j)
							{
								if(!tileChart[j].Contains(potential))
								{
									tileChart[i].Add(potential);
								}
							}
						}
					}
				}
			}
			
			if(tileChart[steps].Count > 0)
			{
				//Pull out a random last step and build reverse
				int lastIndex = UnityEngine.Random.Range(0, tileChart[steps].Count);
				// The path starts with the origin, and each step back is inserted at index 1. The
				// finished list therefore runs from the origin through layer 1 to the chosen end
				// tile, steps + 1 entries in all.
				path.Add(new Vector2(x, y));
				
				string cur = tileChart[steps][lastIndex];
				
				string[] array = cur.Split(new Char[]{','});
				int compareX = int.Parse(array[0]);
				int compareY = int.Parse(array[1]);
				path.Insert(1, new Vector2(compareX, compareY));
				
				// For j from steps - 1 down to 1, cur needs a neighbour in layer j that is not
				// already on the path.
				for(int j = steps - 1; j > 0; --j) 
				{
					array = cur.Split(new Char[]{','});
					compareX = int.Parse(array[0]);
					compareY = int.Parse(array[1]);
					
					int xAdded = UnityEngine.Random.Range(0, 2);
					int yAdded = UnityEngine.Random.Range(0, 2);
					// setOrder decides whether horizontal or vertical neighbours are tried first.
					// xAdded and yAdded decide which side of each axis is tried first.
					int setOrder = UnityEngine.Random.Range(0, 2);
					if(xAdded == 0) xAdded = -1;
					if(yAdded == 0) yAdded = -1;

					if(setOrder == 0)
					{
						string comparisonString = "";
						comparisonString = compareY.ToString();
						string testString = "";
						testString = (compareX + (-1 * xAdded)).ToString();

						if(tileChart[j].Contains(testString + "," + comparisonString) &&
						   !path.Contains(new Vector2(compareX + (-1 * xAdded), compareY)))
						{
							path.Insert(1, new Vector2(compareX + (-1 * xAdded), compareY));
							cur = testString + "," + comparisonString;
						}
						else
						{
							testString = (compareX + (1 * xAdded)).ToString();
							
							if(tileChart[j].Contains(testString + "," + comparisonString) &&
							   !path.Contains(new Vector2(compareX + (1 * xAdded), compareY)))
							{
								path.Insert(1, new Vector2(compareX + (1 * xAdded), compareY));
								cur = testString + "," + comparisonString;
							}
							else 
							{
								comparisonString = compareX.ToString();
								testString = (compareY + (-1 * yAdded)).ToString();
								
								if(tileChart[j].Contains(comparisonString + "," + testString) &&
								   !path.Contains(new Vector2(compareX, compareY + (-1 * yAdded))))
								{
									path.Insert(1, new Vector2(compareX, compareY + (-1 * yAdded)));
									cur = comparisonString + "," + testString;
								}
								else
								{
									testString = (compareY + (1 * yAdded)).ToString();
									
									if(tileChart[j].Contains(comparisonString + "," + testString) &&
									   !path.Contains(new Vector2(compareX, compareY + (1 * yAdded))))
									{
										path.Insert(1, new Vector2(compareX, compareY + (1 * yAdded)));
										cur =  comparisonString + "," + testString; 
									}
									else
									{
										return null;
									}
								}
							}
						}
					}
					else
					{
						string comparisonString = "";
						comparisonString = compareX.ToString();
						string testString = "";
						testString = (compareY + (-1 * yAdded)).ToString();
						
						if(tileChart[j].Contains(comparisonString + "," + testString) &&
						   !path.Contains(new Vector2(compareX, compareY + (-1 * yAdded))))
						{
							path.Insert(1, new Vector2(compareX, compareY + (-1 * yAdded)));
							cur = comparisonString + "," + testString;
						}
						else
						{
							testString = (compareY + (1 * yAdded)).ToString();
							
							if(tileChart[j].Contains(comparisonString + "," + testString) &&
							   !path.Contains(new Vector2(compareX, compareY + (1 * yAdded))))
							{
								path.Insert(1, new Vector2(compareX, compareY + (1 * yAdded)));
								cur = comparisonString + "," + testString;
							}
							else 
							{
								testString = (compareX + (-1 * xAdded)).ToString();
								comparisonString = compareY.ToString();
								
								if(tileChart[j].Contains(testString + "," + comparisonString) &&
								   !path.Contains(new Vector2(compareX + (-1 * xAdded), compareY)))
								{
									path.Insert(1, new Vector2(compareX + (-1 * xAdded), compareY));
									cur = testString + "," + comparisonString;
								}
								else
								{
									testString = (compareX + (1 * xAdded)).ToString();
									
									if(tileChart[j].Contains(testString + "," + comparisonString) &&
									   !path.Contains(new Vector2(compareX + (1 * xAdded), compareY)))
									{
										path.Insert(1, new Vector2(compareX + (1 * xAdded), compareY));
										cur = testString + "," + comparisonString;
									}
									else
									{
										return null;
									}
								}
							}
						}
					}
				}

				return path;
			}
		}
		return null;
	}

	public void HideRigs()
	{
		// The RigsVisible flag makes repeated hides do nothing.
		if(RigsVisible == false) return;

		RigsVisible = false;

		foreach(KeyValuePair<string, JuiceboxCharacterController> pair in ActiveRigs)
		{
			pair.Value.FadeOut(0.2f);
		}
	}

	public void ShowRigs()
	{
		// Acts only after a hide. It goes through RefreshHeroes, which fades rigs in and also
		// re-checks paths and adds heroes that are missing.
		if(RigsVisible) return;
		
		RigsVisible = true;

		RefreshHeroes();		
	}
}
