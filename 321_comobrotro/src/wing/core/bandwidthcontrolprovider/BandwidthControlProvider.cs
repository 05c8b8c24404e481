/*
 * Transformer that wraps a resource's launcher in BCPLaunch, which sets bandwidth-dependent launch
 * overrides; resources without a launcher are left unchanged here.
 */
using com.obrotro.wing.config;
using InternalAPI.MPSSourceApi;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.bandwidthcontrolprovider
{
	public class BandwidthControlProvider : BaseTransformer
	{
		public BandwidthControlProvider(IProvider provider)
			:
		 base(provider)
		{ }

		// Transforms the resource with bandwidth prefs
		protected override void TransformResource(Resource r)
		{
			MPSLaunch l = r.GetLaunch();
			if (l != null)
			{
				r.SetLaunch(new BCPLaunch(l));
			}
		}

	}
}
