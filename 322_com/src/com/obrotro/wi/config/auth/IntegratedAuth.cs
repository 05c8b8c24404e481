using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// Single sign-on with the user's Windows (or certificate) logon; the parser sets the ICA
    /// pass-through kind.
    /// </summary>
    public sealed class IntegratedAuth : AuthMethod
    {
        public IntegratedAuth() : base(IcaAuthType.PASSTHROUGH, null, WIAuthType.SINGLE_SIGN_ON)
        {
        }
    }

    /// <summary>
    /// Sign-in with a smart card certificate.
    /// </summary>
    public sealed class SmartCardAuth : AuthMethod
    {
        public SmartCardAuth() : base(IcaAuthType.SMARTCARD, null, WIAuthType.CERTIFICATE)
        {
        }
    }
}
