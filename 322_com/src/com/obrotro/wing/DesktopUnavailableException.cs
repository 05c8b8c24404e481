using System;
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
  /// <summary>
  /// Thrown when a desktop can't be launched or controlled: the farm has no machine for the user,
  /// refused the connection, or the machine is in maintenance or busy.
  /// </summary>
  public class DesktopUnavailableException : Exception
  {
    public DesktopUnavailableException(DesktopUnavailableErrorType errorType, Exception cause)
      : base("Desktop unavailable: " + errorType, cause)
    {
      this.ErrorType = errorType;
    }

    public DesktopUnavailableErrorType ErrorType { get; private set; }
  }
}
