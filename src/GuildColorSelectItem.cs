/*
 * A guild colour swatch. Setup stores the hex string and a click callback, tints the swatch, and
 * sets every button state colour to that tint so hover and press don't change it. A click reports
 * this item through the callback, and SetSelected shows or hides the rim.
 */
using UnityEngine;

public class GuildColorSelectItem : MonoBehaviour
{
	protected GuildColorItemClickHandler ClickCallback;
	
	public UISprite Swatch;
	public GameObject SelectedRimGO;
	
	public string ColorSwatch;
	
	public void Setup(string color, GuildColorItemClickHandler onClicked)
	{
		ClickCallback = onClicked;

		ColorSwatch = color;
		Swatch.color = Util.HexToColor(color);
		GetComponent<UIButton>().defaultColor = GetComponent<UIButton>().hover = GetComponent<UIButton>().pressed = GetComponent<UIButton>().disabledColor = Swatch.color;
	}
	
	public void SetSelected(bool selected)
	{
		if(selected)
		{
			SelectedRimGO.SetActive(true);
		}
		else 
		{
			SelectedRimGO.SetActive(false);
		}
	}
	
	public void OnItemClicked()
	{
		// Clicks that arrive before Setup has set a callback are ignored.
		if(ClickCallback != null)
		{
			ClickCallback(this);
		}
	}
}
