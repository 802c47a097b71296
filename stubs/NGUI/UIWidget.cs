// Stand-in for NGUI's widgets (UIRect, UIWidget, UISprite, UILabel, UIPanel, UIDrawCall): they keep
// their state (text, colour, size, depth, alpha); nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	// Anchors only matter to a renderer; nothing is laid out here.
	public void UpdateAnchors() { }
}

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue { get; set; }
}

public class UIWidget : UIRect
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	private Color mColor = Color.white;
	private int mWidth = 100;
	private int mHeight = 100;
	public AspectRatioSource keepAspectRatio;
	public float aspectRatio = 1f;
	public UIDrawCall drawCall { get; set; }
	public bool isGrayscale;

	public Color color { get { return this.mColor; } set { this.mColor = value; } }
	public override float alpha { get { return this.mColor.a; } set { Color c = this.mColor; c.a = value; this.color = c; } }
	public int depth { get; set; }

	public int width
	{
		get { return this.mWidth; }
		set { this.mWidth = value; if (this.keepAspectRatio == AspectRatioSource.BasedOnWidth) this.mHeight = Mathf.RoundToInt(value / this.aspectRatio); }
	}

	public int height
	{
		get { return this.mHeight; }
		set { this.mHeight = value; if (this.keepAspectRatio == AspectRatioSource.BasedOnHeight) this.mWidth = Mathf.RoundToInt(value * this.aspectRatio); }
	}

	// Not stock NGUI (the project's patch): size setters and the grey/colour switch.
	public void SetWidth(int w) { this.width = w; }
	public void SetHeight(int h) { this.height = h; }
	public void Grayscale() { this.isGrayscale = true; }
	public void DoColor() { this.isGrayscale = false; }

	public virtual void MakePixelPerfect() { }
}

public abstract class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
}

public class UILabel : UIWidget
{
	public int fontSize = 20;
	// Not stock NGUI: the project's switch for button-state tinting of a label.
	public bool EnableButtonStateColoration;

	public string text { get; set; }
	public string processedText { get { return this.text ?? string.Empty; } }

	// Approximate: half the font size a character, the font size a line.
	public Vector2 printedSize
	{
		get
		{
			string[] lines = this.processedText.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * this.fontSize * 0.5f, this.processedText.Length == 0 ? 0f : lines.Length * this.fontSize);
		}
	}
}

public class UIPanel : UIRect
{
	private float mAlpha = 1f;
	public Vector4 baseClipRegion;

	public override float alpha { get { return this.mAlpha; } set { this.mAlpha = Mathf.Clamp01(value); } }
	public int depth { get; set; }

	public void SetRect(float x, float y, float width, float height)
	{
		this.baseClipRegion = new Vector4(x, y, width, height);
	}
}
