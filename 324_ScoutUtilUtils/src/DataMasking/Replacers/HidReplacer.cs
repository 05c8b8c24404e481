/*
 * Replaces each target with a bare seven-digit number: GetReplacement ignores the mask and
 * zero-pads the flow, so flow 42 becomes 0000042.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    class HidReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.HidReplacer;

        public HidReplacer(DataContext context) : base(context)
        {
            this.defaultMask = "HID";
        }

        public override string GetReplacement(int flow)
        {
            string targetText = flow.ToString("D7");
            return targetText;
        }
    }
}
