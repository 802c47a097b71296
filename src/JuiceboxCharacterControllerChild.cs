/// <summary>
/// An effect kept on a bone of a town character rig.
/// </summary>
public class JuiceboxCharacterControllerChild : PririvanCharacterControllerChild
{
}
