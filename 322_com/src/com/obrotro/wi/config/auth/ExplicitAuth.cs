using System.Collections.Generic;
using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// Sign-in with a user name and password, and when users may change their password (never
    /// unless configured).
    /// </summary>
    public abstract class ExplicitAuth : AuthMethod
    {
        private AllowChangePassword passwordChangePolicy = AllowChangePassword.NEVER;

        protected ExplicitAuth() : base(IcaAuthType.EXPLICIT, null, WIAuthType.EXPLICIT)
        {
        }

        public AllowChangePassword getPasswordChangePolicy()
        {
            return passwordChangePolicy;
        }

        public void setPasswordChangePolicy(AllowChangePassword value)
        {
            passwordChangePolicy = value;
        }
    }

    /// <summary>
    /// Explicit sign-in to Windows domains (user, domain and password), with the password expiry
    /// warning, whether the domain field shows and the domains offered for selection.
    /// </summary>
    public sealed class ExplicitUDPAuth : ExplicitAuth
    {
        private PasswordExpiryWarningPolicy passwordExpiryWarnPolicy = new PasswordExpiryWarningPolicy();
        private bool domainFieldHidden;
        private List<string> domainSelection = new List<string>();

        public PasswordExpiryWarningPolicy getPasswordExpiryWarnPolicy()
        {
            return passwordExpiryWarnPolicy;
        }

        public void setPasswordExpiryWarnPolicy(PasswordExpiryWarningPolicy value)
        {
            passwordExpiryWarnPolicy = value;
        }

        public bool isDomainFieldHidden()
        {
            return domainFieldHidden;
        }

        public void setDomainFieldHidden(bool value)
        {
            domainFieldHidden = value;
        }

        public List<string> getDomainSelection()
        {
            return domainSelection;
        }

        public void setDomainSelection(List<string> value)
        {
            domainSelection = value;
        }
    }

    /// <summary>
    /// Explicit sign-in to a Novell directory tree: the tree, preferred contexts and the LDAP
    /// servers that look contexts up.
    /// </summary>
    public sealed class ExplicitNDSAuth : ExplicitAuth
    {
        private string treeName;
        private readonly List<string> contexts = new List<string>();
        private readonly List<string> servers = new List<string>();
        private bool useLoadBalancing;

        public string getTreeName()
        {
            return treeName;
        }

        public void setTreeName(string value)
        {
            treeName = value;
        }

        public List<string> getContexts()
        {
            return contexts;
        }

        public void addContext(string context)
        {
            contexts.Add(context);
        }

        public List<string> getServers()
        {
            return servers;
        }

        public void addServer(string server)
        {
            servers.Add(server);
        }

        public bool getUseLoadBalancing()
        {
            return useLoadBalancing;
        }

        public void setUseLoadBalancing(bool value)
        {
            useLoadBalancing = value;
        }
    }
}
