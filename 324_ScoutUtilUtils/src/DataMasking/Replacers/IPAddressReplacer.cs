/*
 * Masks IPv4 addresses. Only text that is a dotted quad with each part from 0 to 255 is accepted.
 * Each replacement keeps the mask as the first octet and spreads the flow in base 255 over the
 * rest, with flows starting at 3.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    public class IPAddressReplacer : ReplacerBase
    {        
        public override ReplacerTypes ReplacerType => ReplacerTypes.IPAddressReplacer;

        public IPAddressReplacer(DataContext context) : base(context)
        {
            this.startFlow = 3;
            this.configedMask = context.Arguments.IPMask;
            this.defaultMask = Global.DefaultIPMask;
            this.formatPattern = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
        }

        public override string GetReplacement(int flow)
        {
            int partA = flow % 255;
            int partB = (flow / 255) % 255;
            int partC = flow / 255 / 255;
            return string.Format("{0}.{1}.{2}.{3}", Mask, partC, partB, partA);
        }
    }
}
