/*
 * Drives the consent window as a set of pages, and ShowPage keeps one of them active at a time.
 * OnAwake hides every page, indexes it by type and loads the toggles from saved consent. ApplyGdpr
 * saves the toggle values, then closes the window when both consents are on and shows the warning
 * page otherwise. Closing goes back and raises OnConsentDialogShownEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GdprUI : WindowUI
{
	[Serializable]
	public enum PageType
	{
		Welcome,
		Description,
		Select,
		Warning
	}

	[Serializable]
	public class GdprPage
	{
		public PageType type;
		public GameObject body;
	}

	[SerializeField] private GdprPage[] pages;
	[SerializeField] private Toggle analyticsToggle;
	[SerializeField] private Toggle advertisingToggle;

	private Dictionary<PageType, GameObject> pagesDict = new Dictionary<PageType, GameObject>();
	private PageType currentPage;
	public static Action OnConsentDialogShownEvent;
	
	protected override void OnAwake()
	{
		foreach (var page in pages) {
			page.body.SetActive(false);
			// Dictionary.Add throws on a duplicate type, so each page type may appear only once in
			// pages.
			pagesDict.Add(page.type, page.body);
		}

		analyticsToggle.isOn = GameData.Instance.AnalyticsConsent;
		advertisingToggle.isOn = GameData.Instance.AdvertisingConsent;
	}

	public void ShowPage(PageType type)
	{
		// currentPage starts at Welcome, the enum's default, so the first call hides the welcome
		// page, and a type with no page throws here.
		pagesDict[currentPage].SetActive(false);
		currentPage = type;
		pagesDict[currentPage].SetActive(true);
	}

	public void ApplyGdpr()
	{
		GameData.Instance.AnalyticsConsent = analyticsToggle.isOn;
		GameData.Instance.AdvertisingConsent = advertisingToggle.isOn;
		GameData.Instance.Save();

		if (analyticsToggle.isOn && advertisingToggle.isOn) {
			Debug.Log("GDPR ANALYTICS AND ADVERTISING ENABLED");
			FinishGdpr();
		} else {
			Debug.Log("GDPR ANALYTICS OR ADVERTISING DISABLED");
			ShowWarningPage();
		}
	}

	public void IgnoreWarning()
	{
		Debug.Log("IGNORE GDPR WARNING");
		FinishGdpr();
	}

	private void FinishGdpr()
	{
		GoBack();

		if (OnConsentDialogShownEvent != null) {
			OnConsentDialogShownEvent();
		}
	}

	public void ShowDescriptionPage()
	{
		ShowPage(PageType.Description);
	}

	public void ShowSelectPage()
	{
		ShowPage(PageType.Select);
	}

	public void ShowWarningPage()
	{
		ShowPage(PageType.Warning);
	}

	public void ShowBegin()
	{
		// A user who has already seen the dialog skips the welcome page and goes straight to
		// selection.
		if (!GameData.Instance.ConsentDialogShown) {
			ShowPage(PageType.Welcome);
		} else {
			ShowPage(PageType.Select);
		}
	}
}
