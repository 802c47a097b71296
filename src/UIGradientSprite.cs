/// <summary>
/// A sprite that the art draws with a colour gradient; here it is a plain sprite.
/// </summary>
public class UIGradientSprite : UISprite
{
}
