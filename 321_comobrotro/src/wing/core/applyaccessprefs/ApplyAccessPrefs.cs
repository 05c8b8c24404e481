using InternalAPI.MPSSourceApi;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.applyaccessprefs
{
	/// <summary>
	/// Transformer which transforms a given resource by applying access preferences to the
	/// launcher for the resource
	/// </summary>
	public class ApplyAccessPrefs : BaseTransformer
	{

		public ApplyAccessPrefs(IProvider provider) : base(provider) { }

		/// <summary>
		/// Transforms the given resource by applying access preferences to the underlying
		/// launch handler if it is not null.
		/// </summary>
		/// <param name="resource">Resource to transform</param>
		protected override void TransformResource(Resource resource)
		{
			// Resources without a launch are left unchanged.
			MPSLaunch l = resource.GetLaunch();
			if (l != null)
			{
				resource.SetLaunch(new AAPLaunch(l));
			}
		}
	}
}
