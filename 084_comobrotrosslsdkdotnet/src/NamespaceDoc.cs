/*
 * Declares an empty class in the com.obrotro.sslsdk.dotnet namespace with a public constructor
 * that does nothing; it holds no state and takes no part in the certificate checks.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.TrustFabric.ClientSDK;
using Obrotro.Diagnostics.Tracing;

namespace com.obrotro.sslsdk.dotnet
{
  /// <summary>
  /// These attributes only silence StyleCop rules for this declaration and change nothing at
  /// runtime.
  /// </summary>
  [SuppressMessage ("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "We need this for the namespace purposes")]
  [SuppressMessage ("Microsoft.StyleCop.CSharp.SpacingRules", "SA1633:FileMustHaveHeader", Justification = "Pending code review. Needs to be audited and suppression verified or removed.")]
  [SuppressMessage ("Microsoft.StyleCop.CSharp.SpacingRules", "SA1636:FileHeaderCopyrightTextMustMatch", Justification = "Pending code review. Needs to be audited and suppression verified or removed.")]  
  class NamespaceDoc
  {
    /// <summary>
    /// Only required by static analysis tool
    /// </summary>
    public NamespaceDoc()
    {
    }
  }
}
