/*
 * Carries one ClearType remoting flag, which the constructor switches on until it is set false.
 */
namespace com.obrotro.wi.config
{
    public class ClearTypeRemotingConfiguration
    {
        public ClearTypeRemotingConfiguration()
        {
            this.AllowClearTypeRemoting = true;
        }

        public bool AllowClearTypeRemoting { get; set; }
    }
}
