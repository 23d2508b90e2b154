/// <summary>
/// Products IAPManager grants: ad removal and VIP access.
/// </summary>
public enum EBuyItemType
{
    RemoveAds,
    VipAccess
}
