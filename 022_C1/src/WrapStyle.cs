/// <summary>
/// How text wraps around a shape: the RTF \shpwr value; LeftOnly is written as Around with \shpwrk1.
/// </summary>
internal enum WrapStyle
{
  TopBottom = 1,
  Around = 2,
  None = 3,
  Tight = 4,
  Through = 5,
  LeftOnly = 6
}
