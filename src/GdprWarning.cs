/*
 * Shows a warning banner that, while visible, lowers the top edge of the UI root by the parent's
 * height. A click on it hides the banner and opens the consent screen. Instance points to the last
 * one awakened.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GdprWarning : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] private RectTransform parentTransform;
	[SerializeField] private RectTransform thisRoot;
	[SerializeField] private RectTransform uiRoot;

	public static GdprWarning Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	public void Show()
	{
		thisRoot.gameObject.SetActive(true);
		uiRoot.offsetMax = new Vector2(0, -parentTransform.sizeDelta.y);
	}

	public void Hide()
	{
		thisRoot.gameObject.SetActive(false);
		uiRoot.offsetMax = new Vector2(0, 0);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Hide();
		UIManager.ShowScreen(EScreenType.GdprScreen);
	}
}
