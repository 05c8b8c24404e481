namespace com.obrotro.wing.types
{
  /// <summary>
  /// Which full-size icon data is asked of the farms: none, the full icon only, or the full icon and
  /// the multi-image icon.
  /// </summary>
  public enum FullIconDataType
  {
    NONE,
    FULL_ONLY,
    FULL_AND_MULTI_IMAGE
  }
}
