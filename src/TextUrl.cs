/*
 * Opens the label's own text as a URL when it is clicked. Without a Text component, clicks do
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextUrl : MonoBehaviour, IPointerClickHandler {
	Text label;

	private void Awake () {
		label = GetComponent<Text> ();
	}

	public void OnPointerClick (PointerEventData eventData) {
		if (null != label) {
			Application.OpenURL (label.text);
		}
	}
}
