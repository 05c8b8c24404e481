/*
 * Masks server names with the configured server mask, or the default when it is empty, giving
 * names such as machine0001.
 */
namespace ScoutUtil.Utils.DataMasking.Replacers
{
    public class ServerReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.ServerReplacer;
        public ServerReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.ServerMask;
            this.defaultMask = Global.DefaultServerMask;
        }
    }
}
