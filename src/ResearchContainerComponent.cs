/// <summary>
/// Marks a building where research is done; what is under way is its ResearchContainerData.
/// </summary>
public class ResearchContainerComponent : BaseComponent
{
}
