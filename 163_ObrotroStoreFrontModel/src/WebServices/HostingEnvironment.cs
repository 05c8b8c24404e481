/*
 * Carries one hosting flag, ShadowCopyBinAssemblies, which the constructor turns on by default.
 * Clone copies the current value to a new instance.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    public class HostingEnvironment : IConfigObject
    {
        public bool ShadowCopyBinAssemblies { get; set; }

        public HostingEnvironment()
        {
            ShadowCopyBinAssemblies = true;
        }

        public HostingEnvironment Clone()
        {
            return new HostingEnvironment { ShadowCopyBinAssemblies = ShadowCopyBinAssemblies };
        }
    }
}
