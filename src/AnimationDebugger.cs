/*
 * Plays the Animator state named by State on start, and again whenever State is changed
 * afterwards.
 */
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
