/*
 * Runs the main menu: its buttons reflect saved settings and purchase state, and taps on them
 * become game, shop, purchase and settings actions. OnShowBegin redraws everything from GameData
 * and GameManager each time the menu appears, and subscriptions to gem, ads and VIP changes keep
 * parts of it current in between. The sound, vibration and VIP mode toggles each flip a GameData
 * flag, save it, then redraw their button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : WindowUI
{
	[SerializeField] private RectTransform topPanelRectTr;
	[SerializeField] private GameObject noAdsBtnRoot;
	[SerializeField] private GameObject vipBtnRoot;
	[SerializeField] private GameObject vipCheckmarkRoot;
	[SerializeField] private Text diamondsValueText;
	[SerializeField] private SettingsPanel settingsPanel;
	[SerializeField] private IAPSettings iapSettings;
	[SerializeField] private BottlesSettings bottlesSettings;
	[SerializeField] private GameObject enoughMoneyIconRoot;

	[SerializeField] private Image soundIcon;
	[SerializeField] private Sprite soundOnSprite;
	[SerializeField] private Sprite soundOffSprite;

	[SerializeField] private Image vibroIcon;
	[SerializeField] private Sprite vibroOnSprite;
	[SerializeField] private Sprite vibroOffSprite;

	[SerializeField] private GameObject vipModeDisabledBtn;
	[SerializeField] private GameObject vipModeEnabledBtn;

	protected override void OnAwake()
	{
		// Gem updates are subscribed on awake, while the ads and VIP events wait until OnStart.
		GameData.Instance.OnChangeGems += OnChangeGems;

		// On narrow screens the top panel moves down to a fixed y of -160.
		if (UIManager.Instance.IsNarrowScreen) {
			Vector3 anchoredPos = topPanelRectTr.anchoredPosition;
			anchoredPos.y = -160.0f;
			topPanelRectTr.anchoredPosition = anchoredPos;
		}
	}

	protected override void OnStart()
	{
		GameData.Instance.OnDisableAds += OnDisableAds;
		GameData.Instance.OnChangeVip += OnChangeVip;
	}

	private void Update()
	{

	}
	
	public void OnPlayClick()
	{
		GameManager.Instance.StartGame();
	}

	public void OnShopBtnClick()
	{
		Debug.Log("[MainMenuUI::OnShopBtnClick]");
		UIManager.ShowScreen(EScreenType.ShopScreen);
	}

	public void OnNoAdsBtnClick()
	{
		Debug.Log("[MainMenuUI::OnNoAdsBtnClick]");
		// The waiting screen stays up until the purchase callback hides it, whatever the result.
		UIManager.ShowWaitingScreen();

		var buyData = iapSettings.GetBuyItemData(EBuyItemType.RemoveAds);
		IAPManager.Instance.BuyProduct(buyData, OnNoAdsBuyCallback);
	}

	public void OnVipBtnClick()
	{
		Debug.Log("[MainMenuUI::OnVipBtnClick]");
		UIManager.ShowScreen(EScreenType.VipReminderScreen);
	}

	public void OnSettingsBtnClick()
	{
		Debug.Log("[MainMenuUI::OnSettingsBtnClick]");
		settingsPanel.ChangeSate();
	}

	public void OnSoundBtnClick()
	{
		Debug.Log("[MainMenuUI::OnSoundBtnClick]");
		GameData.Instance.SoundIsOn = !GameData.Instance.SoundIsOn;
		GameData.Instance.Save();
		UpdateSoundButton();
	}

	public void OnVibroBtnClick()
	{
		Debug.Log("[MainMenuUI::OnVibroBtnClick]");
		GameData.Instance.vibroIsOn = !GameData.Instance.vibroIsOn;
		GameData.Instance.Save();
		UpdateVibroButton();
	}

	public void OnRestorePutchaseBtnClick()
	{
		Debug.Log("[MainMenuUI::OnRestorePutchaseBtnClick]");
		IAPManager.Instance.RestorePurchases();
	}

	public void OnVipModeBtnClick()
	{
		GameData.Instance.VipModeEnabled = !GameData.Instance.VipModeEnabled;
		GameData.Instance.Save();
		UpdateVipModeButton();
	}

	private void OnNoAdsBuyCallback(bool isSuccess)
	{
		UIManager.HideWaitingScreen();
	}

	private void OnChangeGems(int gems)
	{
		// The gems argument is not used, and the label is read back from GameData.
		diamondsValueText.text = GameData.Instance.Gems.ToString();
		CheckStateEnoughMoneyIcon();
	}

	private void CheckStateEnoughMoneyIcon()
	{
		// The badge shows when the player can afford a random unlock and some money bottle is
		// still locked, or whenever the shop VIP prompt is pending. For example, with enough gems
		// and every bottle unlocked, it shows only if IsNeedShowShopVip is set.
		bool isEnough = GameData.Instance.Gems >= Constants.SHP_MONEY_FOR_RANDOM_UNLOCK;
		bool isAllUnlocked = bottlesSettings.IsAllBottleForMoneyUnlocked();
		bool isEnough_Final = (isEnough && !isAllUnlocked) || GameData.Instance.IsNeedShowShopVip;
		enoughMoneyIconRoot.SetActive(isEnough_Final);
	}

	private void UpdateSoundButton()
	{
		if (GameData.Instance.SoundIsOn) {
			soundIcon.sprite = soundOnSprite;
		} else {
			soundIcon.sprite = soundOffSprite;
		}
	}

	private void UpdateVibroButton()
	{
		if (GameData.Instance.vibroIsOn) {
			vibroIcon.sprite = vibroOnSprite;
		} else {
			vibroIcon.sprite = vibroOffSprite;
		}
	}

	private void OnDisableAds()
	{
		UpdateNoAdsBtn();
	}

	private void OnChangeVip(bool isVip)
	{
		CheckStateVipButton();
		UpdateVipModeButton();
		UpdateNoAdsBtn();
	}

	private void CheckStateVipButton()
	{
		// When the VIP reminder is disabled, both the VIP button and its checkmark stay hidden
		// whatever the VIP status.
		if (GameSettings.Instance.VipReminderEnabled) {
			if (GameData.Instance.IsVip) {
				vipCheckmarkRoot.SetActive(true);
				vipBtnRoot.SetActive(false);
			} else {
				vipCheckmarkRoot.SetActive(false);
				vipBtnRoot.SetActive(true);
			}
		} else {
			vipBtnRoot.SetActive(false);
			vipCheckmarkRoot.SetActive(false);
		}
	}

	protected override void OnShowBegin()
	{
		// Each time the menu opens, the settings panel collapses without animation.
		settingsPanel.ForceHide();
		UpdateNoAdsBtn();
		UpdateSoundButton();
		UpdateVibroButton();
		UpdateVipModeButton();
		diamondsValueText.text = GameData.Instance.Gems.ToString();
		CheckStateEnoughMoneyIcon();
		CheckStateVipButton();
	}

	private void UpdateVipModeButton()
	{
		// These buttons read GameManager's VipModeEnabled, while the click handler toggles
		// GameData's, and players without VIP see neither button.
		if (GameData.Instance.IsVip) {
			vipModeDisabledBtn.SetActive(!GameManager.Instance.VipModeEnabled);
			vipModeEnabledBtn.SetActive(GameManager.Instance.VipModeEnabled);
		} else {
			vipModeDisabledBtn.SetActive(false);
			vipModeEnabledBtn.SetActive(false);
		}
	}

	private void UpdateNoAdsBtn()
	{
		noAdsBtnRoot.SetActive(!GameManager.Instance.NoAds);
	}
}
