/*
 * Masks application names with the configured application mask, or the default when none is set,
 * giving names such as application0001.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    class ApplicationReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.ApplicationReplacer;
        public ApplicationReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.ApplicationNameMask;
            this.defaultMask = Global.DefaultApplicationNameMask;
        }
    }
}
