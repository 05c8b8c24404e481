namespace com.obrotro.wing.types
{
  /// <summary>
  /// What a user or the system may do to resolve a failure (a resolvable exception's
  /// suggestions); no value is named by the callers yet.
  /// </summary>
  public enum ErrorResolution
  {
  }
}
