using System.Diagnostics;
using System.Xml.Serialization;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// PNA settings:
    /// password change, logon method, Kerberos and
    /// access conditions trust settings.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class Pna : IConfigObject
    {
        /// <summary>
        /// Gets or sets a value indicating whether [password change allowed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [password change allowed]; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("PasswordChangeAllowed")]
        public string ChangePasswordAllowed { get; set; }

        /// <summary>
        /// Gets or sets the logon method this site is configured with.
        /// </summary>
        /// <value>
        /// The logon method.
        /// </value>
        [XmlAttribute("LogonMethod")]
        public LogonMethod LogonMethod { get; set; }
        
        /// <summary>
        /// Gets or sets how the site changes user passwords, if enabled.
        /// </summary>
        /// <value>
        /// The password change method.
        /// </value>
        [XmlAttribute("PasswordChangeMethod")]
        public string ChangePasswordMethod { get; set; }

        /// <summary>
        /// Gets or sets the password change URL.
        /// </summary>
        /// <value>
        /// The password change URL.
        /// </value>
        [XmlAttribute("PasswordChangeURL")]
        public string ChangePasswordUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether PNA is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("Enabled")]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets if Kerberos is enabled.
        /// </summary>
        /// <value>
        /// The kerberos is enabled.
        /// </value>
        [XmlAttribute("Kerberos")]
        public bool KerberosEnabled { get; set; }

        /// <summary>
        /// Serialized as a child element, unlike the other settings, which are attributes.
        /// </summary>
        [XmlElement("AccessConditionsTrustSettings")]
        public AccessConditionsTrustSettings AccessConditionsTrustSettings { get; set; }

        public Pna()
        {
            // Created here so it is never null after construction; Clone calls its Clone without a
            // null check.
            this.AccessConditionsTrustSettings = new AccessConditionsTrustSettings();
        }

        /// <summary>
        /// The trust settings are cloned deeply; all other members are strings or values and are
        /// copied as they are.
        /// </summary>
        public Pna Clone()
        {
            return new Pna()
            {
                ChangePasswordAllowed = ChangePasswordAllowed,
                LogonMethod = LogonMethod,
                ChangePasswordMethod = ChangePasswordMethod,
                ChangePasswordUrl = ChangePasswordUrl,
                IsEnabled = IsEnabled,
                KerberosEnabled = KerberosEnabled,
                AccessConditionsTrustSettings = AccessConditionsTrustSettings.Clone()
            };
        }

        public override string ToString()
        {
            return string.Format( "Enabled:{0},ChangePasword:{1},Logon:{2},Method:{3},Url:{4},Kerberos:{5}",
                                  IsEnabled, ChangePasswordAllowed, LogonMethod, ChangePasswordMethod, ChangePasswordUrl, KerberosEnabled );
        }
    }
}
