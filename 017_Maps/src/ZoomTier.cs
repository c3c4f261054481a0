/// <summary>
/// Declares zoom tiers, each valued at the number in its name, plus a point-to-point transform
/// delegate.
/// </summary>
enum ZoomTier
{
    Tier0 = 0,
    Tier1 = 1,
    Tier3 = 3,
    Tier5 = 5,
    Tier8 = 8,
    Tier11 = 11,
    Tier13 = 13,
    Tier15 = 15,
    Tier18 = 18,
    Tier21 = 21,
    Tier23 = 23,
    Tier25 = 25,
    Tier28 = 28,
    Tier31 = 31,
}

delegate System.Windows.Point PointTransform(System.Windows.Point point);
