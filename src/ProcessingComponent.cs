/// <summary>
/// Marks a building that takes heroes in as guests (an inn); they are its ProcessingData.
/// </summary>
public class ProcessingComponent : BaseComponent
{
}
