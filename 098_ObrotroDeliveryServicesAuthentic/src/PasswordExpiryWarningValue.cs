/*
 * Choices for the password expiry warning; names match the section's allowed strings.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	public enum PasswordExpiryWarningValue
	{
		Never,
		Windows,
		Custom
	}
}
