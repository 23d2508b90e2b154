/// <summary>
/// Pairs a bottle with its locked state, which starts as blocked.
/// </summary>
public class DynamicBuyItemListData
{
	public DynamicBuyItemListData()
	{
		IsBlocked = true;
	}

	public BottleData BottleData { get; set; }
	public bool IsBlocked { get; set; }
}
