/*
 * Masks domain names with the configured domain mask, or the default when it is empty, giving
 * names such as domain0001.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    public class DomainReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.DomainReplacer;
        public DomainReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.DomainMask;            
            this.defaultMask = Global.DefaultDomainMask;
        }
    }
}
