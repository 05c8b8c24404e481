/*
 * Masks machine catalog names with the configured catalog mask, or the default when it is empty,
 * giving names such as catalog0001.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    public class CatalogReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.CatalogReplacer;
        public CatalogReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.MachineCatalogMask;
            this.defaultMask = Global.DefaultMachineCatalogMask;
        }
    }
}
