/*
 * Runs the bottle shop window: it shows the gem balance and the selected bottle's model, fills the
 * paged list from BottlesSettings, and reacts to bottle clicks, random unlocks and rewarded ads.
 * Each of those reactions changes GameData, saves it and refreshes the affected items. The list
 * panel reports page changes through onScrolled, and ScrollerScrolledCallback shows the
 * random-unlock and gift-ads buttons only on ForCurrency pages. Gem changes and rewarded-ad loads
 * arrive as events subscribed in OnAwake, and these recheck the button states.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopScreen : WindowUI
{    
    [SerializeField] 
    private RectTransform smallBackTransform = null;
    
    [SerializeField]
    private Transform currentBottleRoot = null;
    
    [SerializeField]
    private Button unlockRandomButton = null;
    
    [SerializeField]
    private GameObject unlockRandomButtonDisable = null;
    
    [SerializeField]
    private DOTweenAnimation unlockRandomButtonTween = null;
    
    [SerializeField]
    private Button giftAdsButton = null;

    [SerializeField]
    private GameObject giftAdsButtonDisable = null;

    [SerializeField]
    private Text diamondsValueText = null;

    [SerializeField]
    private DynamicBuyItemsListPanel dynamicBuyItemsListPanel = null;
    
    [SerializeField]
    private GameObject buyItemPrefab = null;
    
    [SerializeField] 
    private BottlesSettings bottlesSettings;

    [SerializeField]
    private FlyingsGems flyingGems;

    private GameObject currentBottleModel;
    
    protected override void OnAwake()
    {
        // Subscribed at wake, so the balance and the unlock button follow gem changes while the
        // window is open.
        GameData.Instance.OnChangeGems += OnChangeGems;

        AdsController.Instance.OnRewardedLoaded += OnRewardedLoaded;
    }

    /// <summary>
    /// An ad that finishes loading can reveal the gift button, but only while a ForCurrency page is
    /// in view.
    /// </summary>
    private void OnRewardedLoaded()
    {
        giftAdsButton.gameObject.SetActive(dynamicBuyItemsListPanel.currentBottleGroupType == EBottleGroupType.ForCurrency && AdsController.Instance.IsRewardedLoaded);
    }

    protected override void OnStart()
    {
        dynamicBuyItemsListPanel.onScrolled = ScrollerScrolledCallback;
    }

    private void OnChangeGems(int gems)
    {
        diamondsValueText.text = GameData.Instance.Gems.ToString();
        CheckUnlockRandomButtonState();
    }

    /// <summary>
    /// Disables random unlock when gems are below its price or the current page has nothing
    /// eligible. The button's tween is rewound and paused so that a disabled button rests at its
    /// starting pose.
    /// </summary>
    private void CheckUnlockRandomButtonState()
    {
        if (GameData.Instance.Gems < Constants.SHP_MONEY_FOR_RANDOM_UNLOCK 
            || !dynamicBuyItemsListPanel.CanGetRandomBottleForUnlock())
        {
            unlockRandomButton.interactable = false;
            unlockRandomButtonDisable.SetActive(true);
            unlockRandomButtonTween.DORewind();
            unlockRandomButtonTween.DOPause();
        }
        else
        {
            unlockRandomButton.interactable = true;
            unlockRandomButtonDisable.SetActive(false);
            unlockRandomButtonTween.DOPlay();
        }
    }

    protected override void OnShowBegin()
    {
        diamondsValueText.text = GameData.Instance.Gems.ToString();
        // FillBuyScrollList must run before CheckUnlockRandomButtonState, because the check
        // indexes the panel's rebuilt group list with the page index that the rebuild resets.
        FillBuyScrollList();
        CheckUnlockRandomButtonState();
        
        UpdateCurrentBottleModel();

        giftAdsButton.gameObject.SetActive(dynamicBuyItemsListPanel.currentBottleGroupType == EBottleGroupType.ForCurrency && AdsController.Instance.IsRewardedLoaded);
    }

    public void OnGiftAdsBtnClick()
    {
        // The 100-gem reward and the hiding of the button happen only in the completion callback.
        AdsController.Instance.ShowRewarded(() =>
        {
            GameData.Instance.AddGems(100);
            giftAdsButton.gameObject.SetActive(false);
            flyingGems.Show();
        });
    }

    public void OnUnlockRandomBtnClick()
    {
        // There is no gem check here; the button is interactable only when
        // CheckUnlockRandomButtonState found enough gems and an eligible bottle. BottleDefault
        // means nothing was left, and in that case nothing is spent.
        EBottleType bottleType = dynamicBuyItemsListPanel.GetRandomBottleForUnlock();
        if (bottleType != EBottleType.BottleDefault)
        {
            GameData.Instance.SetIsUnlockedBottle(bottleType, true);
            GameData.Instance.DeductGems(Constants.SHP_MONEY_FOR_RANDOM_UNLOCK);
            GameData.Instance.Save();
            dynamicBuyItemsListPanel.UpdateBottle(bottleType);
        }
    }

    public void OnCloseBtnClick()
    {
        GoBack();
    }

    private void FillBuyScrollList()
    {
        // The split by group type feeds UpdateList, which expects at least 18 ForCurrency bottles;
        // premium bottles come from their own list.
        var bottleDataListForCurrency = bottlesSettings.bottleList.FindAll(x=>x.groupType == EBottleGroupType.ForCurrency);
        var bottleDataListForAds = bottlesSettings.bottleList.FindAll(x=>x.groupType == EBottleGroupType.ForAds);
        dynamicBuyItemsListPanel.UpdateList(bottleDataListForCurrency, bottleDataListForAds, bottlesSettings.premiumBottleList);
        // The click handler is reassigned on every show; assigning rather than adding keeps a
        // single subscriber.
        dynamicBuyItemsListPanel.onBottleClick = OnBottleClick;
    }

    private void ScrollerScrolledCallback(EBottleGroupType bottleGroupType)
    {
        unlockRandomButton.gameObject.SetActive(bottleGroupType == EBottleGroupType.ForCurrency);
        giftAdsButton.gameObject.SetActive(bottleGroupType == EBottleGroupType.ForCurrency && AdsController.Instance.IsRewardedLoaded);
        if (bottleGroupType == EBottleGroupType.ForCurrency)
        {
            CheckUnlockRandomButtonState();
        }
    }

    /// <summary>
    /// An unlocked bottle becomes the current one. A locked bottle unlocks by its route: Instagram
    /// opens the link and unlocks at once, and ad bottles count one watched ad per completed
    /// rewarded ad until the required number is reached. Premium bottles open the VIP reminder
    /// screen instead.
    /// </summary>
    private void OnBottleClick(BottleData bottleData)
    {
        bool isUnlocked = GameData.Instance.IsBottleUnlocked(bottleData.bottleType);
        if (isUnlocked)
        {
            if (GameData.Instance.CurrentBottle != bottleData.bottleType)
            {
                var prevBottle = GameData.Instance.CurrentBottle;
                GameData.Instance.CurrentBottle = bottleData.bottleType;
                GameData.Instance.Save();

                // Both the old and the new bottle are refreshed, so the selection border moves
                // from one to the other.
                dynamicBuyItemsListPanel.UpdateBottle(prevBottle);
                dynamicBuyItemsListPanel.UpdateBottle(bottleData.bottleType);

                UpdateCurrentBottleModel();
            }
        }
        else
        {
            if (bottleData.isInstagram)
            {
                Application.OpenURL(Constants.INSTAGRAM_URL);
                GameData.Instance.SetIsUnlockedBottle(bottleData.bottleType, true);
                GameData.Instance.Save();
                dynamicBuyItemsListPanel.UpdateBottle(bottleData.bottleType);
            }
            else if (bottleData.groupType == EBottleGroupType.ForAds)
            {
                AdsController.Instance.ShowRewarded(() =>
                {
                    // Runs only when the rewarded ad reports completion; with 3 required, for
                    // example, the third completed ad unlocks the bottle.
                    int adsCount = GameData.Instance.IncreaseShowedAdsBottle(bottleData.bottleType);
                    
                    if (adsCount >= Constants.SHP_ADS_COUNT_FOR_UNLOCK)
                    {
                        GameData.Instance.SetIsUnlockedBottle(bottleData.bottleType, true);
                    }
                    
                    GameData.Instance.Save();
                    dynamicBuyItemsListPanel.UpdateBottle(bottleData.bottleType);
                });
            }
            else if (bottleData.groupType == EBottleGroupType.Premium)
            {
                UIManager.ShowScreen(EScreenType.VipReminderScreen);
            }
        }
    }

    /// <summary>
    /// Replaces the large preview of the current bottle; if BottlesSettings has no data for that
    /// bottle, the root stays empty.
    /// </summary>
    private void UpdateCurrentBottleModel()
    {
        if (currentBottleModel != null)
        {
            Destroy(currentBottleModel);
            currentBottleModel = null;
        }
        
        BottleData bottleData = bottlesSettings.GetBottleData(GameData.Instance.CurrentBottle);
        if (bottleData != null)
        {
            currentBottleModel = Instantiate(bottleData.bottlePrefab, currentBottleRoot, false);
            currentBottleModel.transform.localPosition = Vector3.zero;
            SetLayerRecursively(currentBottleModel, LayerMask.NameToLayer("UI"));
        }
    }

    private void SetLayerRecursively(GameObject go, int layerNumber)
    {
        if (go == null)
            return;
        go.layer = layerNumber;
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }
}
