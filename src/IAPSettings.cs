/*
 * Holds the purchasable items as an editor-created asset, each with an in-game id, per-store ids
 * and flags, and looks items up by type or by id. Id lookups match either the in-game id or
 * CurrentStoreId.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Purchasing;

[Serializable]
public class BuyItemData {
	public EBuyItemType buyItemType;
	public string ingameID;
	public string androidId;
	public string iosId;
	public bool isConsumable = false;
	public bool isSubscription = false;
	public string description;

	public string CurrentStoreId {
		get {
			// Returns the Android id on every platform, so the iOS id is not used by these
			// lookups.
			return androidId;
		}
	}
}


[CreateAssetMenu (fileName = "IAPSettings", menuName = "Create IAP settings")]
public class IAPSettings : ScriptableObject {
	public List<BuyItemData> buyItems;

	public BuyItemData GetBuyItemData (EBuyItemType type) {
		var tmp = buyItems.Find (x => x.buyItemType == type);
		return tmp;
	}

	public BuyItemData GetBuyItemData (string id) {
		var tmp = buyItems.Find (x => x.ingameID == id || x.CurrentStoreId == id);
		return tmp;
	}

	public bool IsSubscriptionBuyItem (string id) {
		var tmp = buyItems.Find (x => x.ingameID == id || x.CurrentStoreId == id);
		if (tmp != null) {
			return tmp.isSubscription;
		}
		// Unknown ids count as non-subscriptions.
		return false;
	}
}
