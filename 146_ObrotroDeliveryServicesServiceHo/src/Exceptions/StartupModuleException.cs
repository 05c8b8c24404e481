/*
 * Serializable exception that CallStartUpModules throws to wrap a startup module failure, carrying
 * a phase-specific message and the original error.
 */
using System;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Exceptions
{
	[Serializable]
	public class StartupModuleException : Exception
	{
		public StartupModuleException()
		{
		}

		public StartupModuleException(string message) : base(message)
		{
		}

		public StartupModuleException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
