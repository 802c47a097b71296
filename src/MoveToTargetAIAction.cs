/*
 * Moves one combat entry across the tile grid toward its current target until the target is within
 * the combat action's range, then raises OnAttackInRange. MoveTowards makes the per-update choice:
 * it measures tile distance, picks a destination (a less crowded row along a fixture, or a free
 * tile near the target), and once in range spreads onto a less crowded tile before settling.
 * Crowding is shared with other entries through Entry's friendly tile counts, which RegisterIntent
 * and ClearIntent raise and lower. SetTargetPosition performs each step, and map and Entry come
 * from Awake.
 */
using System;
using System.Collections;
using UnityEngine;

public class MoveToTargetAIAction : BaseAIAction
{
	public delegate void AttackInRangeHandler();

	public event AttackInRangeHandler OnAttackInRange = delegate
	{
	};

	public override int FrameFrequency => 0;

	/// <summary>
	/// Caps how often an entry that stopped on a shared tile picks a new spreading tile before it
	/// accepts where it stands.
	/// </summary>
	protected const int MAX_CORRECTION_ATTEMPTS = 3;

	public bool IsOutOfBounds = false;

	public bool IsMovingForward = false;

	public bool movingToTargetBestTile = false;

	public float Speed = 2f;

	public int MinDistance = 1;

	/// <summary>
	/// Range limit in tiles, taken as the larger of the X and Y differences. Values above 3 also
	/// centre the in-range spreading search on this entry's own tile.
	/// </summary>
	public int MaxDistance = 1;

	public CombatEntryComponent Entry = null;

	public int FixtureTargetYSize = 0;

	public int LastFixtureOffset = 0;

	public Vector3 myPos;

	public Vector3 lastPos;

	public int myTileX;

	public int myTileY;

	public int bestTileX;

	public int bestTileY;

	public int bestFixtureTileX;

	public int bestFixtureTileY;

	/// <summary>
	/// Set once a fixture row is cached in bestFixtureTileX/Y, so later updates reuse that row
	/// instead of running the random search again.
	/// </summary>
	public bool hasBestFixtureTile;

	public bool movingToBestTile;

	public bool reachedBestTile;

	public int lastDistanceCalculated;

	public int myTargetTileX;

	public int myTargetTileY;

	public int lastTargetTileX;

	public int lastTargetTileY;

	protected GameObject targetET = null;

	protected FixtureComponent targetFC = null;

	protected MapScene map;

	public int correctionAttempts = 0;

	protected bool isRegistered;

	/// <summary>
	/// The tile whose friendly count this action incremented; it has meaning only while
	/// isRegistered is true.
	/// </summary>
	protected int registeredX;

	protected int registeredY;

	public MoveToTargetAIAction()
	{
	}

	public virtual void Awake()
	{
		map = (ServiceLocator.SceneManager.GetActiveScene() as MapScene);
		Entry = ((Component)this).gameObject.GetComponent<CombatEntryComponent>();
		GameObject entityTemplate = Entry.EntityTemplate;
		if (entityTemplate.HasComponent<StatisticsComponent>())
		{
			StatisticsComponent component = entityTemplate.GetComponent<StatisticsComponent>();
			var attributesForDisplay = component.GetAttributesForDisplay(new string[1]
			{
				"MovementSpeed"
			}, Entry.Data.Stats);
			// Base MovementSpeed times a random factor from 1 to 1.05, so a base of 2 gives 2.0 to
			// 2.1. Without a StatisticsComponent, Speed stays at 2.
			Speed = UnityEngine.Random.Range(1f, 1.05f) * attributesForDisplay["MovementSpeed"]["base"];
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Resets the approach flags so a re-enabled action plans again from scratch, and seeds
		// lastPos for the stuck check in MoveTowards.
		lastPos = ((Component)this).gameObject.transform.position;
		correctionAttempts = 0;
		movingToBestTile = false;
		reachedBestTile = false;
		movingToTargetBestTile = false;
		hasBestFixtureTile = false;
		((MonoBehaviour)this).StartCoroutine(DelayedUpdate());
	}

	protected IEnumerator DelayedUpdate()
	{
		yield return (object)new WaitForEndOfFrame();
		OnUpdate(Time.deltaTime);
	}

	public override void OnUpdate(float delta)
	{
		if (!Entry.IsAttacking)
		{
			MoveTowards(Entry.CurrentTarget, delta);
		}
	}

	/// <summary>
	/// Without a target, offense heads for tile column 100 and defense for column 0, both on row 0.
	/// An entry outside its formation's bounds only sets IsOutOfBounds and does not move.
	/// </summary>
	public void MoveForwards(float delta)
	{
		IFormation formation = Entry.Formation;
		if (formation != null && formation.IsOutOfBounds(Entry, formation.GetBoundaries()))
		{
			IsOutOfBounds = true;
			return;
		}
		IsOutOfBounds = false;
		IsMovingForward = true;
		myPos = ((Component)this).gameObject.transform.position;
		Entry.GetBaseTile(out myTileX, out myTileY);
		int targetTileX = ((!Entry.Team.IsOffense) ? 0 : 100);
		myTargetTileX = targetTileX;
		myTargetTileY = 0;
		Vector3 targetPos = map.GetTilePosition(myTargetTileX, myTargetTileY);
		SetTargetPosition(targetPos, delta);
	}

	public void MoveTowards(CombatEntryComponent MoveTarget, float delta)
	{
		IsMovingForward = false;
		if (MoveTarget == null)
		{
			return;
		}
		if (Entry.CurrentCombatAction != null)
		{
			MinDistance = Entry.CurrentCombatAction.Targeting.RangeMin;
			MaxDistance = Entry.CurrentCombatAction.Targeting.RangeMax;
		}
		myPos = ((Component)this).gameObject.transform.position;
		Entry.GetBaseTile(out myTileX, out myTileY);
		int tilePositionX = default(int);
		int tilePositionY = default(int);
		MoveTarget.GetBaseTile(out tilePositionX, out tilePositionY);
		myTargetTileX = tilePositionX;
		myTargetTileY = tilePositionY;
		// Drops the cached fixture when the target now has a different entity template, so it is
		// taken again from MoveTarget below.
		if ((UnityEngine.Object)targetET != (UnityEngine.Object)null && targetET.GetEntityTemplateId() != MoveTarget.EntityTemplateId)
		{
			targetET = null;
			targetFC = null;
		}
		if (MoveTarget.IsFixture && (UnityEngine.Object)targetET == (UnityEngine.Object)null && (UnityEngine.Object)targetFC == (UnityEngine.Object)null)
		{
			targetET = MoveTarget.EntityTemplate;
			targetFC = MoveTarget.FixtureComponent;
		}
		// Chebyshev distance: an entry at (3,4) with its target at (7,2) gives max(4,2) = 4.
		int distance = Math.Max(Math.Abs(myTileX - tilePositionX), Math.Abs(myTileY - tilePositionY));
		if ((UnityEngine.Object)targetFC != (UnityEngine.Object)null)
		{
			int fixtureTileY = tilePositionY;
			if (!hasBestFixtureTile)
			{
				FixtureTargetYSize = targetFC.TargetYSize;
				int lowestCount = 500;
				// Tries half the fixture's TargetYSize rows from its Y offset, going up or down at
				// random, and keeps the row with the fewest friendlies; the first such row wins
				// ties. With TargetYSize 4 and offset 0 the rows are y and y+1, or y and y-1.
				// Below 2, no row is tried and the target's own row stays.
				if ((double)UnityEngine.Random.Range(0f, 1f) < 0.5)
				{
					for (int i = 0; i < targetFC.TargetYSize / 2; i++)
					{
						int candidateY = tilePositionY + targetFC.TargetYOffset + i;
						int friendlyTileCount = Entry.GetFriendlyTileCount(tilePositionX, candidateY);
						if (friendlyTileCount < lowestCount)
						{
							lowestCount = friendlyTileCount;
							distance = Math.Min(distance, Math.Max(Math.Abs(myTileX - tilePositionX), Math.Abs(myTileY - candidateY)));
							fixtureTileY = candidateY;
							LastFixtureOffset = i;
						}
					}
				}
				else
				{
					for (int j = 0; j > -1 * targetFC.TargetYSize / 2; j--)
					{
						int candidateY = tilePositionY + targetFC.TargetYOffset + j;
						int friendlyTileCount = Entry.GetFriendlyTileCount(tilePositionX, candidateY);
						if (friendlyTileCount < lowestCount)
						{
							LastFixtureOffset = j;
							lowestCount = friendlyTileCount;
							distance = Math.Min(distance, Math.Max(Math.Abs(myTileX - tilePositionX), Math.Abs(myTileY - candidateY)));
							fixtureTileY = candidateY;
						}
					}
				}
			}
			else
			{
				fixtureTileY = bestFixtureTileY;
				distance = Math.Max(Math.Abs(myTileX - tilePositionX), Math.Abs(myTileY - fixtureTileY));
			}
			tilePositionY = fixtureTileY;
		}
		lastDistanceCalculated = distance;
		// Out of range: keep approaching unless the formation reports this entry out of bounds,
		// and reset the in-range spreading state.
		if (distance > MaxDistance)
		{
			IFormation formation = Entry.Formation;
			if (formation != null && formation.IsOutOfBounds(Entry, formation.GetBoundaries()))
			{
				IsOutOfBounds = true;
				return;
			}
			IsOutOfBounds = false;
			correctionAttempts = 0;
			movingToBestTile = false;
			reachedBestTile = false;
			if ((UnityEngine.Object)targetFC != (UnityEngine.Object)null)
			{
				if (!hasBestFixtureTile)
				{
					hasBestFixtureTile = true;
					bestTileY = tilePositionY;
					bestTileX = tilePositionX;
					bestFixtureTileX = tilePositionX;
					bestFixtureTileY = tilePositionY;
					if (MaxDistance > 3 && bestTileX != registeredX && bestTileY != registeredY)
					{
						ClearIntent();
						RegisterIntent();
					}
				}
				Vector3 fixtureTargetPos = map.GetTilePosition(bestFixtureTileX, bestFixtureTileY);
				SetTargetPosition(fixtureTargetPos, delta);
			}
			else
			{
				// Pick the approach tile again when the target has moved on both axes since the
				// last pick, or when it is level with or behind this entry along the team's
				// direction of advance.
				if ((tilePositionX != lastTargetTileX && tilePositionY != lastTargetTileY) || (Entry.Team.IsOffense && tilePositionX <= myTileX) || (!Entry.Team.IsOffense && tilePositionX >= myTileX))
				{
					movingToTargetBestTile = false;
					lastTargetTileX = tilePositionX;
					lastTargetTileY = tilePositionY;
				}
				if (!movingToTargetBestTile)
				{
					LookForBestTileAtTarget(tilePositionX, tilePositionY);
					movingToTargetBestTile = true;
				}
				Vector3 bestTargetPos = map.GetTilePosition(bestTileX, bestTileY);
				SetTargetPosition(bestTargetPos, delta);
				if (bestTileX != registeredX && bestTileY != registeredY)
				{
					ClearIntent();
					RegisterIntent();
				}
			}
			return;
		}
		// In range but not settled: pick a spreading tile once, claim it, then walk to it.
		if (!reachedBestTile)
		{
			hasBestFixtureTile = false;
			movingToTargetBestTile = false;
			if (!movingToBestTile)
			{
				movingToBestTile = true;
				if (MaxDistance > 3)
				{
					LookForBestTile(myTileX, myTileY);
				}
				else
				{
					LookForBestTile(tilePositionX, tilePositionY);
				}
				RegisterIntent();
			}
			// Keep walking while off the chosen tile and still moving since the last update. When
			// the entry stops or arrives on a tile with more than one friendly, up to three new
			// picks are tried before it settles.
			if ((myTileX != bestTileX || myTileY != bestTileY) && (myPos.x != lastPos.x || myPos.y != lastPos.y))
			{
				lastPos = myPos;
				Vector3 bestTilePos = map.GetTilePosition(bestTileX, bestTileY);
				SetTargetPosition(bestTilePos, delta);
			}
			else if (correctionAttempts < MAX_CORRECTION_ATTEMPTS && Entry.GetFriendlyTileCount(myTileX, myTileY) > 1)
			{
				correctionAttempts++;
				movingToBestTile = false;
				ClearIntent();
			}
			else
			{
				reachedBestTile = true;
				ClearIntent();
			}
		}
		else
		{
			// This fires on every update while in range, until an out-of-range update or OnEnable
			// clears reachedBestTile.
			hasBestFixtureTile = false;
			movingToBestTile = false;
			movingToTargetBestTile = false;
			correctionAttempts = 0;
			OnAttackInRange();
			ClearIntent();
		}
	}

	protected void ClearIntent()
	{
		if (isRegistered)
		{
			isRegistered = false;
			Entry.DecrementTilePosition(registeredX, registeredY);
		}
	}

	/// <summary>
	/// RegisterIntent does nothing while a claim exists, so moving a claim needs ClearIntent first;
	/// together they keep at most one increment per action.
	/// </summary>
	protected void RegisterIntent()
	{
		if (!isRegistered)
		{
			registeredX = bestTileX;
			registeredY = bestTileY;
			isRegistered = true;
			Entry.IncrementTilePosition(registeredX, registeredY);
		}
	}

	protected void SetTargetPosition(Vector3 targetPos, float delta)
	{
		Vector3 tilePosition = map.GetTilePosition(myTileX, myTileY);
		// z = x/1000 + y/10 - 1010, so Y decides depth and X only separates entries on the same Y.
		// Tile (5,3) gives -9.995 - 999.7 = -1009.695.
		float depth = (10000f - tilePosition.x) / -1000f + (10000f - tilePosition.y) / -10f;
		targetPos = new Vector3(targetPos.x, targetPos.y, depth);
		Entry.CurrentSpeed = Mathf.MoveTowards(Entry.CurrentSpeed, Speed, Entry.CurrentAcceleration * delta);
		// t is the share of the remaining distance covered this frame: speed 2, delta 1/60 and
		// distance 10 give t = 0.2. Slerp clamps t to 1 and interpolates about the world origin,
		// so the path bends.
		Vector3 nextPos = Vector3.Slerp(myPos, targetPos, Entry.CurrentSpeed * delta * 60f / Vector3.Distance(myPos, targetPos));
		depth = (10000f - nextPos.x) / -1000f + (10000f - nextPos.y) / -10f;
		nextPos.z = depth;
		Entry.Transform.position = nextPos;
	}

	protected void LookForBestTileAtTarget(int targetTileX, int targetTileY)
	{
		// The target tile is the fallback, kept when no friendly is on it or no scanned tile lies
		// within MaxDistance of it.
		bestTileX = targetTileX;
		bestTileY = targetTileY;
		if (Entry.GetFriendlyTileCount(targetTileX, targetTileY) <= 0)
		{
			return;
		}
		int searchRadius = 5;
		int lowestCount = 2147483647;
		// Scans six columns from this entry's own column outward, on the side away from the
		// target, with eleven rows each in random order. With this entry at x=10, the target at
		// x=20 and MaxDistance 1, columns 5 to 10 are all too far, so the target tile stays.
		bool targetIsAhead = targetTileX > myTileX;
		int minOffsetX = -searchRadius;
		int maxOffsetX = searchRadius;
		if (targetIsAhead)
		{
			maxOffsetX = 0;
		}
		else
		{
			minOffsetX = 0;
		}
		for (int i = minOffsetX; i <= maxOffsetX; i++)
		{
			int tileX = myTileX + i;
			if ((double)UnityEngine.Random.Range(0f, 1f) < 0.5)
			{
				for (int j = -searchRadius; j <= searchRadius; j++)
				{
					int tileY = myTileY + j;
					int friendlyTileCount = Entry.GetFriendlyTileCount(tileX, tileY);
					if (friendlyTileCount < lowestCount)
					{
						int distance = Math.Max(Math.Abs(tileX - targetTileX), Math.Abs(tileY - targetTileY));
						if (distance <= MaxDistance)
						{
							bestTileX = tileX;
							bestTileY = tileY;
							lowestCount = friendlyTileCount;
						}
					}
				}
				continue;
			}
			for (int j = searchRadius; j >= -searchRadius; j--)
			{
				int tileY = myTileY + j;
				int friendlyTileCount = Entry.GetFriendlyTileCount(tileX, tileY);
				if (friendlyTileCount < lowestCount)
				{
					int distance = Math.Max(Math.Abs(tileX - targetTileX), Math.Abs(tileY - targetTileY));
					if (distance <= MaxDistance)
					{
						bestTileX = tileX;
						bestTileY = tileY;
						lowestCount = friendlyTileCount;
					}
				}
			}
		}
	}

	protected void LookForBestTile(int targetTileX, int targetTileY)
	{
		// Stays put unless more than two friendlies share this tile. Otherwise it scans the 11 by
		// 11 square around it for the least crowded tile within MaxDistance of the target.
		bestTileX = myTileX;
		bestTileY = myTileY;
		if (Entry.GetFriendlyTileCount(myTileX, myTileY) <= 2)
		{
			return;
		}
		int searchRadius = 5;
		int lowestCount = 2147483647;
		bool targetIsAhead = targetTileX > myTileX;
		for (int i = -searchRadius; i <= searchRadius; i++)
		{
			int tileX = myTileX + i;
			// Columns at or past the target's X are skipped. When this method is passed the
			// entry's own tile, only higher columns qualify: at x=10, columns 11 to 15.
			if ((targetIsAhead && tileX >= targetTileX) || (!targetIsAhead && tileX <= targetTileX))
			{
				continue;
			}
			if ((double)UnityEngine.Random.Range(0f, 1f) < 0.5)
			{
				for (int j = -searchRadius; j <= searchRadius; j++)
				{
					int tileY = myTileY + j;
					int friendlyTileCount = Entry.GetFriendlyTileCount(tileX, tileY);
					if (friendlyTileCount < lowestCount)
					{
						int distance = Math.Max(Math.Abs(tileX - targetTileX), Math.Abs(tileY - targetTileY));
						if (distance <= MaxDistance)
						{
							bestTileX = tileX;
							bestTileY = tileY;
							lowestCount = friendlyTileCount;
						}
					}
				}
				continue;
			}
			for (int j = searchRadius; j >= -searchRadius; j--)
			{
				int tileY = myTileY + j;
				int friendlyTileCount = Entry.GetFriendlyTileCount(tileX, tileY);
				if (friendlyTileCount < lowestCount)
				{
					int distance = Math.Max(Math.Abs(tileX - targetTileX), Math.Abs(tileY - targetTileY));
					if (distance <= MaxDistance)
					{
						bestTileX = tileX;
						bestTileY = tileY;
						lowestCount = friendlyTileCount;
					}
				}
			}
		}
	}
}
