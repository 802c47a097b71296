/// <summary>
/// Marks a training ground: heroes stationed there train (Map.GetTrainPointForHero finds it).
/// </summary>
public class HeroTrainComponent : BaseComponent
{
}
