namespace com.obrotro.wing.types
{
  /// <summary>
  /// The kinds of failure when a launch is converted; no value is named by the callers yet.
  /// </summary>
  public enum LaunchConversionErrorType
  {
  }
}
