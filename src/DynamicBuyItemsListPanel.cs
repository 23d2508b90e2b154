/*
 * Builds a paged list of bottle groups for the shop and keeps the page dots, title strip and
 * random-unlock queries in step with the page in view. UpdateList fills curItemsData and reloads
 * the scroller. The scroller then calls GetNumberOfCells, GetCellViewSize and GetCellView to build
 * one DynamicBuyGroupListView per group. Each snap, and each list rebuild, sets currentCellIndex
 * and reports the group type through onScrolled. GetRandomBottleForUnlock and
 * CanGetRandomBottleForUnlock both index curItemsData with that index, so UpdateList must run
 * before either is called. Bottle clicks from cells are forwarded through onBottleClick.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paged scroller of bottle groups; each cell is one group, and currentCellIndex tracks the
/// snapped page so page dots, title and random unlock all read the same group.
/// </summary>
public class DynamicBuyItemsListPanel : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField]
    private Image listTitleImage;

    [SerializeField]
    private Text listTitleText;

    [SerializeField]
    protected EnhancedScroller scroller;

    [SerializeField]
    protected DynamicBuyGroupListView itemPrefab;

    [SerializeField]
    private List<Image> scrollPageDots;

    [SerializeField] 
    private List<ScrollTitleData> titlesData;

    public System.Action<BottleData> onBottleClick;
    public System.Action<EBottleGroupType> onScrolled;

    /// <summary>
    /// Group type of the page in view; ShopScreen reads it to decide whether the gift-ads button is
    /// shown.
    /// </summary>
    public EBottleGroupType currentBottleGroupType = EBottleGroupType.ForCurrency;
    
    protected List<DynamicBuyGroupListData> curItemsData = new List<DynamicBuyGroupListData>();
    
    /// <summary>
    /// Width of one page; Awake replaces this default with the prefab's rect width, so every cell
    /// is exactly one prefab wide.
    /// </summary>
    private float cellSize = 500f;
    
    /// <summary>
    /// Index into curItemsData of the page in view, and also the index of the highlighted page dot;
    /// it is set by snaps, by UpdateList and by AfterStart.
    /// </summary>
    private int currentCellIndex;

    private void Awake()
    {
        cellSize = itemPrefab.GetComponent<RectTransform>().rect.width;
    }

    void Start () 
    {
        scroller.Delegate = this;
        // Snapping is the only user-driven path that changes currentCellIndex; without this
        // handler the dots, title and unlock checks would stay on the first page.
        scroller.scrollerSnapped += ScrollerSnappedDelegate;
        UpdatePageDots();
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Collects the still-locked, non-Instagram bottles of the current page and picks one at
    /// random. Random.Range with int arguments excludes the upper bound, so with 3 candidates it
    /// returns index 0, 1 or 2. BottleDefault means nothing is left to unlock, and ShopScreen
    /// checks for it before spending gems.
    /// </summary>
    public EBottleType GetRandomBottleForUnlock()
    {
        var curGroupData = curItemsData[currentCellIndex];
        
        List<BottleData> availBottlesList = new List<BottleData>();
        foreach (var bottleData in curGroupData.BottleDataList)
        {
            if (!GameData.Instance.IsBottleUnlocked(bottleData.bottleType) 
                && !bottleData.isInstagram ) 
            {
                availBottlesList.Add(bottleData);
            }
        }

        if (availBottlesList.Count == 0)
        {
            return EBottleType.BottleDefault;
        }
        
        int randomId = Random.Range(0, availBottlesList.Count);
        return availBottlesList[randomId].bottleType;
    }
    
    /// <summary>
    /// Uses the same filter as GetRandomBottleForUnlock, but also returns false for any page that
    /// is not a ForCurrency group, so random unlock is offered only on paid pages.
    /// </summary>
    public bool CanGetRandomBottleForUnlock()
    {
        var curGroupData = curItemsData[currentCellIndex];
        if (curGroupData.bottleGroupType != EBottleGroupType.ForCurrency)
        {
            return false;
        }
        
        int count = 0;
        foreach (var bottleData in curGroupData.BottleDataList)
        {
            if (!GameData.Instance.IsBottleUnlocked(bottleData.bottleType) 
                && !bottleData.isInstagram ) 
            {
                count ++;
            }
        }
        return count > 0;
    }

    /// <summary>
    /// Every group is asked to refresh, because the caller knows only the bottle type and not which
    /// page holds it.
    /// </summary>
    public void UpdateBottle(EBottleType bottleType)
    {
        foreach (var groupData in curItemsData)
        {
            groupData.Refresh(bottleType);
        }
    }
    
    public void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView) 
    {
        DynamicBuyGroupListView cellViewItem = cellView as DynamicBuyGroupListView;
        
        // The group type is read from the snapped cell's own data, which stays correct even though
        // two pages share ForCurrency.
        currentBottleGroupType = cellViewItem.BuyGroupListData.bottleGroupType;
        currentCellIndex = cellView.cellIndex;
        UpdatePageDots();
        UpdateTitle(cellViewItem.BuyGroupListData.bottleGroupType);
        if (onScrolled != null)
        {
            onScrolled(cellViewItem.BuyGroupListData.bottleGroupType);
        }
    }

    /// <summary>
    /// Rebuilds the pages in a fixed order: currency bottles 0–8, currency bottles 9–17, ad
    /// bottles, and then premium bottles only when the VIP reminder setting is on. GetRange throws
    /// ArgumentException if the currency list has fewer than 18 entries; entries past the
    /// eighteenth are not shown.
    /// </summary>
    public void UpdateList(
        List<BottleData> forCurrencyBottleDataList, 
        List<BottleData> forAdsBottleDataList,
        List<BottleData> premiumBottleDataList)
    {
        
        curItemsData.Clear();
        
        var itemsData = new DynamicBuyGroupListData();
        itemsData.bottleGroupType = EBottleGroupType.ForCurrency;
        itemsData.BottleDataList = forCurrencyBottleDataList.GetRange(0, 9);
        curItemsData.Add(itemsData);

        itemsData = new DynamicBuyGroupListData();
        itemsData.bottleGroupType = EBottleGroupType.ForCurrency;
        itemsData.BottleDataList = forCurrencyBottleDataList.GetRange(9, 9);
        curItemsData.Add(itemsData);
        
        itemsData = new DynamicBuyGroupListData();
        itemsData.bottleGroupType = EBottleGroupType.ForAds;
        itemsData.BottleDataList = forAdsBottleDataList;
        curItemsData.Add(itemsData);

        if (GameSettings.Instance.VipReminderEnabled)
        {
            itemsData = new DynamicBuyGroupListData();
            itemsData.bottleGroupType = EBottleGroupType.Premium;
            itemsData.BottleDataList = premiumBottleDataList;
            curItemsData.Add(itemsData);
        }

        // ReloadData must follow the rebuild so the scroller recounts the cells and calls
        // GetCellView with the new data.
        scroller.ReloadData();

        // The show-VIP flag is cleared and saved before the jump, so the jump to the premium page
        // happens once.
        if (GameData.Instance.IsNeedShowShopVip)
        {
            GameData.Instance.IsNeedShowShopVip = false;
            GameData.Instance.Save();
            StartCoroutine("AfterStart");
        }
        else
        {
            // Otherwise the panel resets to the first page and reports ForCurrency itself, because
            // no snap event fires for this state.
            currentCellIndex = 0;
            UpdatePageDots();
            UpdateTitle(EBottleGroupType.ForCurrency);
            currentBottleGroupType = EBottleGroupType.ForCurrency;
            if (onScrolled != null)
            {
                onScrolled(EBottleGroupType.ForCurrency);
            }

            
        }
    }

    /// <summary>
    /// Waits two frames so the reloaded scroller has laid out its cells, then tweens to data index
    /// 3, the premium page, and sets the dots, title and onScrolled to match.
    /// </summary>
    private IEnumerator AfterStart()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        scroller.JumpToDataIndex(3, 0.5f, 0.5f, false, EnhancedScroller.TweenType.easeOutSine, 0.5f);
        
        currentCellIndex = 3;
        UpdatePageDots();
        UpdateTitle(EBottleGroupType.Premium);
        if (onScrolled != null)
        {
            onScrolled(EBottleGroupType.Premium);
        }
    }
    
    /// <summary>
    /// Dot i is fully opaque when it is the current page and at 0.35 alpha otherwise, keeping its
    /// RGB. With currentCellIndex 2 and four dots, only the third dot is opaque.
    /// </summary>
    private void UpdatePageDots()
    {
        for (var i = 0; i < scrollPageDots.Count; i++)
        {
            Color color = scrollPageDots[i].color;
            if (currentCellIndex == i)
            {
                color.a = 1.0f;
                scrollPageDots[i].color = color;
            }
            else
            {
                color.a = 0.35f;
                scrollPageDots[i].color = color;
            }
        }
    }
    
    private void UpdateTitle(EBottleGroupType bottleGroupType)
    {
        // Find returns null when no entry matches, so every group type the list can show needs a
        // titlesData entry or the color reads below throw.
        var data = titlesData.Find(x => x.bottleGroupType == bottleGroupType);
        listTitleImage.color = data.color;
        listTitleText.color = data.textColor;
        listTitleText.text = data.titleStr;
    }
    
        
    private void OnBottleClick(BottleData bottleData)
    {     
        Debug.Log("[DynamicBuyItemsListPanel::OnBottleClick] " + bottleData.bottleType + " " + bottleData.groupType); 
        if (onBottleClick != null)
        {
            onBottleClick(bottleData);
        }
    }
    
    #region EnhancedScroller Handlers

    /// <summary>
    /// Cells come from the scroller's recycling pool, so the name, data and click callback are
    /// reassigned on every request, not only when a cell is first created.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        DynamicBuyGroupListView cellView = scroller.GetCellView(itemPrefab) as DynamicBuyGroupListView;
        cellView.name = "Cell " + dataIndex;
        cellView.UpdateByData(curItemsData[dataIndex]);
        cellView.onBottleClick = OnBottleClick;
        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // All pages share one size, so paging moves in steps of cellSize.
        return cellSize;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return curItemsData.Count;
    }

    #endregion
    
    
    
    /// <summary>
    /// Inspector-set look of the title strip for one group type.
    /// </summary>
    [System.Serializable]
    private class ScrollTitleData
    {
        public EBottleGroupType bottleGroupType;
        public Color color;
        public Color textColor;
        public string titleStr;
    }
}
