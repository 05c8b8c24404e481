namespace com.obrotro.wing.types
{
  /// <summary>
  /// Which farms must accept a user's credentials when a site has several.
  /// </summary>
  public enum MultiFarmAuthMode
  {
    ALL,
    ANY,
    PRIMARY
  }
}
