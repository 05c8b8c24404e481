/*
 * Declares an exception with no members of its own; its constructors pass an optional message and
 * inner exception to Exception.
 */
using System;
using System.Security;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Exceptions
{
  public class PasswordComplexityException : Exception
  {
    public PasswordComplexityException() { }

    public PasswordComplexityException(string message) : base(message) { }

    public PasswordComplexityException(string message, Exception inner) : base(message, inner) { }
  }
}
