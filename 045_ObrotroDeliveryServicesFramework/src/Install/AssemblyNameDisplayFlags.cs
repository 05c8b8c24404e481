/*
 * Bit flags selecting which parts of an assembly name appear in its display string.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Install
{
    [Flags]
    internal enum AssemblyNameDisplayFlags : int
    {
        VERSION = 0x1,
        CULTURE = 0x2,
        PUBLIC_KEY_TOKEN = 0x4,
        PROCESSORARCHITECTURE = 0x20,
        RETARGETABLE = 0x80,

        /// <summary>
        /// Combines all five bits: 0x1|0x2|0x4|0x20|0x80 gives 0xA7.
        /// </summary>
        ALL = VERSION | CULTURE | PUBLIC_KEY_TOKEN | RETARGETABLE
            | PROCESSORARCHITECTURE
    }
}
