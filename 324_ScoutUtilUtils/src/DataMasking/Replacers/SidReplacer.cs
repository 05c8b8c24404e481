/*
 * Masks Windows security identifiers. Text must match the SID pattern, and each match becomes a
 * fixed SID of zeros whose last part is the flow in four digits, ending in -0005 for flow 5.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    class SidReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.SidReplacer;
        public SidReplacer(DataContext context) : base(context)
        {
            this.defaultMask = "SID";
            this.formatPattern = @"^S-\d-\d+-(\d+-){1,14}\d+$";
        }

        public override string GetReplacement(int flow)
        {
            string targetText = $"S-0-0-000000000000-0000000000-000000000-{flow.ToString("D4")}";
            return targetText;
        }
    }
}
