/// <summary>
/// The icons a hero picker row shows: the hero's primary attribute or its class labels.
/// Attribute is the name some pickers use for Attributes.
/// </summary>
public enum HeroSelectIconType
{
	None,
	Attributes,
	Labels,
	Attribute = Attributes
}
