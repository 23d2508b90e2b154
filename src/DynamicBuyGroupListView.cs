/*
 * Renders one scroller cell for a bottle group, with one item view per bottle under the regular or
 * premium root that the group type picks. UpdateByData swaps the bound data and calls
 * RefreshCellView, which takes over the data's onRefresh hook and rebuilds every item view. A
 * later Refresh on that data reaches OnDataRefreshed, which redraws only the matching item. Item
 * clicks are passed up through onBottleClick.
 */
using System;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;

public class DynamicBuyGroupListView : EnhancedScrollerCellView
{
    [SerializeField] private Transform bottlesRoot;
    [SerializeField] private Transform bottlesVipRoot;
    [SerializeField] private ShopBottleItemView bottleItemViewPrefab;
    public Action<BottleData> onBottleClick;

	private DynamicBuyGroupListData buyGroupListData;
    public DynamicBuyGroupListData BuyGroupListData { get { return buyGroupListData; } }
    private List<ShopBottleItemView> bottleItems = new List<ShopBottleItemView>();

    private void Start()
    {
		
	}

	private void Update()
    {
        
    }

    public virtual void UpdateByData(DynamicBuyGroupListData data)
    {
        if (bottleItems != null && buyGroupListData != null) {
            // Unhooks the previous data so refreshes on it do not reach this recycled cell, unless
            // another cell has bound it since.
            if (buyGroupListData.onRefresh == (Action<EBottleType>)OnDataRefreshed) {
                buyGroupListData.onRefresh = null;
            }
        }
        
		buyGroupListData = data;

        // Premium groups show the VIP root and hide the regular one, and any other type does the
        // reverse, matching the root that RefreshCellView fills.
        if(buyGroupListData.bottleGroupType == EBottleGroupType.Premium) {
            bottlesRoot.gameObject.SetActive(false);
            bottlesVipRoot.gameObject.SetActive(true);
        } else {
            bottlesRoot.gameObject.SetActive(true);
            bottlesVipRoot.gameObject.SetActive(false);
        }

		RefreshCellView();
	}

    public override void RefreshCellView()
    {
        if (buyGroupListData == null) {
            return;
        }
        
		// Assigning rather than adding makes this cell the data's only refresh listener and
		// replaces any cell bound before it.
		buyGroupListData.onRefresh = OnDataRefreshed;

        Transform rootTransform = bottlesRoot;
        if (buyGroupListData.bottleGroupType == EBottleGroupType.Premium) {
            rootTransform = bottlesVipRoot;
        }

        // Old item views are destroyed before the rebuild, so a recycled cell never keeps items
        // from its previous group, and an empty BottleDataList leaves the root empty.
        foreach (var bottleItem in bottleItems) {
            Destroy(bottleItem.gameObject);
        }
        bottleItems.Clear();

        foreach (var bottleData in buyGroupListData.BottleDataList) {
            var bottleView = Instantiate(bottleItemViewPrefab, rootTransform, false).GetComponent<ShopBottleItemView>();
            bottleView.transform.SetParent(rootTransform);
            bottleView.Init(bottleData);
            bottleView.onClick = OnBottleItemClick;
            bottleItems.Add(bottleView);
        }
    }

    private void OnBottleItemClick(BottleData bottleData)
    {
        if(onBottleClick != null) {
            onBottleClick(bottleData);
        }
    }

    private void OnDataRefreshed(EBottleType bottleType)
    {
        // Only the first item with the refreshed bottle type is redrawn, and if no item matches,
        // the refresh does nothing.
        var bottleItem = bottleItems.Find(x => x.BottleData.bottleType == bottleType);
        if (bottleItem != null) {
            bottleItem.UpdateView(false);
        }
	}
}
