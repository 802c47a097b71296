/*
 * Shows one selectable sigil shape with a rim that marks the current choice, and reports clicks to
 * a handler given to Setup.
 */
using UnityEngine;

public class GuildSigilSelectItem : MonoBehaviour {

	protected GuildSigilItemClickHandler ClickCallback;

	public GameObject PatternRootGO;
	public GameObject SelectedRimGO;

	public string Shape;

	public void Setup(string shape, GuildSigilItemClickHandler onClicked) {
		ClickCallback = onClicked;
		Shape = shape;

		// The shape loads asynchronously and is placed one depth above the rim so it draws over
		// it; a null result adds nothing.
		ServiceLocator.ResourceCache.Create(shape, PatternRootGO, (go) => {
			if (go != null) {
				PatternRootGO.AddChild(go);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.GetComponent<UIWidget>().depth = SelectedRimGO.GetComponent<UIWidget>().depth + 1;
			}
		});
    }

	public void SetSelected(bool selected) {
		if (selected) {
			SelectedRimGO.SetActive(true);
		}
		else {
			SelectedRimGO.SetActive(false);
		}
    }

	public void OnItemClicked() {
		if (ClickCallback != null) {
			ClickCallback(this);
		}
    }
}
