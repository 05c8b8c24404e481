using System;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// AssemblyCacheFlags: types of cache to install assembly
    /// </summary>
    [Flags]
    internal enum AssemblyCacheFlags : int
    {
        /// <summary>
        /// Passed as the flags argument when installing into the global assembly cache.
        /// </summary>
        GAC = 0x2
    }
}
