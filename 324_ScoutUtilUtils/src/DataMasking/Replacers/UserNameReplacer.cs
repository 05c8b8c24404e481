/*
 * Masks user names with the configured user name mask, or the default when it is empty, giving
 * names such as user0001.
 */
using ScoutUtil.Utils.Common;


namespace ScoutUtil.Utils.DataMasking.Replacers
{
    public class UserNameReplacer : ReplacerBase
    {
        public override ReplacerTypes ReplacerType => ReplacerTypes.UserNameReplacer;
        public UserNameReplacer(DataContext context) : base(context)
        {
            this.configedMask = context.Arguments.UsernameMask;
            this.defaultMask = Global.DefaultUsernameMask;
        }
    }
}
