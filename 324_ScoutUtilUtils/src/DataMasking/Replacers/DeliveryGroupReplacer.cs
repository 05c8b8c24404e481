/*
 * Masks delivery group names with the configured delivery group mask, or the default when it is
 * empty, giving names such as deliverygroup0001.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    class DeliveryGroupReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.DeliveryGroupReplacer;
        public DeliveryGroupReplacer(DataContext context)
            : base(context)
        {
            this.configedMask = context.Arguments.DeliverGroupMask;
            this.defaultMask = Global.DefaultDeliverGroupMask;
        }
    }
}
