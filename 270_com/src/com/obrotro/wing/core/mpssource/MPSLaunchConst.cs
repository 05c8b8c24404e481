/*
 * Three launch-option key strings, kept as static readonly fields, so callers read the values at
 * run time.
 */
namespace com.obrotro.wing.core.mpssource
{
    public static class MPSLaunchConst
    {
        public static readonly string USE_ALTERNATE = "UseAlternate";
        public static readonly string ADDRESS_TYPE = "AddressType";
        public static readonly string NO_LOAD_BIAS = "NoLoadBias";
    }
}
