/*
 * Builds a guild sigil from a shape name and two hex colour strings and attaches it under a given
 * root. The four object overloads only pull those three values from a digest, guild, social record
 * or member and call the string overload. That overload clamps each value to the tuning options,
 * instantiates the sigil prefab, loads the shape asynchronously and layers the widgets above the
 * root's depth. The chosen values are stored back on the returned component.
 */
using UnityEngine;

public class GuildSigil : MonoBehaviour {

	public UISprite BackgroundSprite;
	public UISprite EdgeSprite;

	public GameObject BannerRootGO;

	public string Shape;
	public string BackgroundColor;
	public string ForegroundColor;

    public static GuildSigil Render(GameObject root, GuildDigest digest, int overrideDepth = -1)
    {
        return Render(root, digest.Herald, digest.HeraldColorChoice, digest.HeraldForegroundColorChoice, overrideDepth);
    }

    public static GuildSigil Render(GameObject root, Guild guild, int overrideDepth = -1)
    {
        return Render(root, guild.Herald, guild.HeraldColorChoice, guild.HeraldForegroundColorChoice, overrideDepth);
    }

    public static GuildSigil Render(GameObject root, PlayerSocial socialData, int overrideDepth = -1)
	{
        return Render(root, socialData.GuildHerald, socialData.GuildHeraldBackgroundColor, socialData.GuildHeraldForegroundColor, overrideDepth);
    }

    public static GuildSigil Render(GameObject root, GuildMember socialData, int overrideDepth = -1)
    {
        return Render(root, socialData.GuildHerald, socialData.GuildHeraldBackgroundColor, socialData.GuildHeraldForegroundColor, overrideDepth);
    }

    public static GuildSigil Render(GameObject root, string shape, string backgroundColor, string foregroundColor, int overrideDepth = -1)
    {
        // Assigns a depth based on root depth + 1.
        int depth = 5;
        UIWidget rootWidget = root.GetComponent<UIWidget>();
        if (rootWidget != null) {
            depth = rootWidget.depth + 1;
        }

        // Only a positive overrideDepth replaces the computed depth, so -1 or 0 keep it. With a
        // root at depth 10, the background gets 11, the edge and the sigil's own widget get 12,
        // and the shape gets 13; without a root widget the base is 5.
        if (overrideDepth > 0) {
            depth = overrideDepth;
        }

        var shapeOptions = MasterTuningComponent.Instance.SigilOptions;
        var backgroundColorOptions = MasterTuningComponent.Instance.SigilBackgroundColorOptions;
        var foregroundColorOptions = MasterTuningComponent.Instance.SigilForegroundOptions;

        // A missing or unknown shape or background is replaced by a random option, so the same bad
        // input can give a different sigil on each call. An unknown foreground falls back to one
        // fixed colour instead.
        if (string.IsNullOrEmpty(shape) || !shapeOptions.Contains(shape)) {
            shape = shapeOptions.RandomElement();
        }

        if (string.IsNullOrEmpty(backgroundColor) || !backgroundColorOptions.Contains(backgroundColor)) {
            backgroundColor = backgroundColorOptions.RandomElement();
        }

        if (string.IsNullOrEmpty(foregroundColor) || !foregroundColorOptions.Contains(foregroundColor)) {
            foregroundColor = "F1F1F1";
        }

        var sigilGo = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildSigil");
		var sigil = sigilGo.GetComponent<GuildSigil>();

		sigil.BackgroundSprite.depth = depth;
		sigil.EdgeSprite.depth = depth + 1;

		// The shape loads through a callback that may run later. It is tinted with the foreground
		// colour and drawn above the edge, and a null result leaves the sigil without a shape.
		ServiceLocator.ResourceCache.Create(shape, sigil.BannerRootGO, (go) => {
			if (go != null) {
				sigil.BannerRootGO.AddChild(go);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.GetComponent<UIWidget>().depth = depth + 2;
				go.GetComponent<UIWidget>().color = Util.HexToColor(foregroundColor);
			}
		});

		sigil.EdgeSprite.color = Util.HexToColor(foregroundColor);
		sigil.BackgroundSprite.color = Util.HexToColor(backgroundColor);

		root.AddChild(sigilGo);

		// Stores the values actually used, after any fallback, so callers can read back what was
		// drawn.
		sigil.Shape = shape;
		sigil.BackgroundColor = backgroundColor;
		sigil.ForegroundColor = foregroundColor;

		sigilGo.transform.localPosition = Vector3.zero;
		sigilGo.transform.localScale = Vector3.one;
		sigilGo.GetComponent<UIWidget>().depth = depth + 1;

		return sigil;
    }
}
