/*
 * Decorates another launcher so remote launches carry a network proxy chosen by the client proxy
 * policy for the client's address. Launch first delegates to the wrapped launcher. Then, for
 * REMOTE access only, it casts the result to AppLaunchInfo and sets NetworkProxy from
 * GetProxySpecification. Other access methods get the wrapped result back untouched.
 */
using System;
using com.obrotro.wing;
using com.obrotro.wing.types;
using System.Collections.Generic;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.clientproxyprovider
{
	public class CPPLaunch : MPSLaunch
	{
		private readonly MPSLaunch mpsLaunch;
		private readonly ClientProxyPolicy proxyPolicy;
		private readonly GlobalConfiguration globalConfiguration;

		public CPPLaunch(MPSLaunch mpsLaunch, ClientProxyPolicy proxyPolicy, GlobalConfiguration globalConfiguration)
		{
			this.AssertNotNull(mpsLaunch, "mpsLaunch");
			this.AssertNotNull(proxyPolicy, "proxyPolicy");
			this.AssertNotNull(globalConfiguration, "globalConfiguration");

			this.mpsLaunch = mpsLaunch;
			this.proxyPolicy = proxyPolicy;
			this.globalConfiguration = globalConfiguration;
		}

		public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
		{
			this.AssertNotNull(env, "env");

			CommonAppLaunchInfo launchInfo = mpsLaunch.Launch(parameters, env, appLaunchParams);
			if (appLaunchParams.LaunchClientType.AppAccessMethod == AppAccessMethod.REMOTE)
			{
				AppLaunchInfo remoteAppLaunchInfo = (AppLaunchInfo)launchInfo;
				remoteAppLaunchInfo.NetworkProxy = GetProxySpecification(env);
			}
			return launchInfo;
		}

		private ProxySpecification GetProxySpecification(Context env)
		{
			// The global TrustClientSuppliedAddresses flag decides whether a client-supplied
			// address is accepted; when no address results, the policy is evaluated with null.
			Address clientAddress = env.ClientDeviceInfo.getAddress(globalConfiguration.TrustClientSuppliedAddresses);
			return proxyPolicy.Evaluate(clientAddress != null ? clientAddress.ToString() : null);
		}

		/// <summary>
		/// Throws ArgumentNullException carrying the name of the checked argument.
		/// </summary>
		private void AssertNotNull<T>(T value, string name)
			   where T : class
		{
			if (value == null)
			{
				throw new ArgumentNullException(name);
			}
		}
	}
}
