/*
 * Masks hypervisor names with the configured hypervisor mask, or the default when it is empty,
 * giving names such as hypervisor0001.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    class HypervisorReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.HypervisorReplacer;
        public HypervisorReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.HypervisorMask;
            this.defaultMask = Global.DefaultHypervisorMask;
        }
    }
}
