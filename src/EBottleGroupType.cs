/// <summary>
/// Bottle group, chosen in Assets from the type name's prefix.
/// </summary>
public enum EBottleGroupType
{
    Unknown,
    ForCurrency,
    ForAds,
    Premium
}
