/*
 * Inspector-set identity that the debug login scene copies into a profile.
 */
using UnityEngine;

public class EditorLoginScreenButton: MonoBehaviour 
{
	public string FirstName;
	public string LastName;
	public string FbUserId;
	public string Gender;
	
	private void Start() { }

	private void Update() { }
}
