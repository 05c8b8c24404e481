/*
 * When users may change their own password; Always is zero, so it is the enum default.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	public enum AllowPasswordChangeValue
	{
		Always = 0,
		Never,
		ExpiredOnly
	}
}
