/*
 * Holds one shop group's bottle list and group type, and passes a single bottle's refresh on to
 * whatever handler is attached to onRefresh.
 */
using System;
using System.Collections.Generic;

public class DynamicBuyGroupListData
{
	public List<BottleData> BottleDataList { get; set; }
	public EBottleGroupType bottleGroupType;
    public Action<EBottleType> onRefresh;

    public void Refresh(EBottleType bottleType)
    {
		if(onRefresh != null) {
            if(onRefresh.GetInvocationList().Length > 0) {
                onRefresh(bottleType);
            }
		}
	}
}
