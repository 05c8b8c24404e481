namespace com.obrotro.wing.types
{
  /// <summary>
  /// The ways a published resource can be reached (the resource information's access methods);
  /// no value is named by the callers yet.
  /// </summary>
  public enum AccessMethod
  {
  }
}
