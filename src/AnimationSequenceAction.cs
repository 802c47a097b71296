using System.Collections.Generic;

[System.Serializable]
public class AnimationSequenceAction
{
	public string Key;
	public int Loop;
	public float Speed;
	public void Initialize(Dictionary<string,object> data) 
	{
		Key = data.SafeGetString("Key");
		Loop = data.SafeGetInt("Loop",1);
		Speed = (float)data.SafeGetDouble("Speed",1);
	}
}
