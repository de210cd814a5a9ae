/// <summary>
/// Product list order in the avatar market. Each pair of values shares one label
/// (AvatarMarket.UpdateSortMode divides by 2); ClickChangeSort wraps at MAX.
/// </summary>
public enum E_MarketSort
{
    DataDescending,
    DataAscending,
    PopularDescending,
    PopularAscending,
    MAX
}
