namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models
{
    using System;

    /// <summary>
    /// A user identifier held as type, scope and value, formatted "TYPE:/scope/value". For OID the
    /// scope is a directory; for every other type it is a customer path. Instances are immutable;
    /// equality compares all three parts with case-sensitive string matching.
    /// </summary>
    public class UniversalUserAttribute
    {
        #region Attribute Types - Unique user identifier

        /// <summary>
        /// User Principal Name (UPN), sometimes known as a login user name, or LUN
        /// </summary>
        public const string UpnAttributeType = "UPN";

        /// <summary>
        /// Security Id - Sometimes unique SID value within an AD domain or SID alias within a obrotro cloud customer
        /// </summary>
        public const string SidAttributeType = "SID";

        /// <summary>
        /// Object Id - Object Guid within AD or a website generated OID for authenticator users - generally uses a prefix that indicates the domain
        /// </summary>
        public const string OidAttributeType = "OID";

        /// <summary>
        /// Object Guid - Just a GUID without a branded OID prefix
        /// </summary>
        public const string GuidAttributeType = "GUID";

        /// <summary>
        /// Generic email address, unclear how this is different from UPN
        /// </summary>
        public const string EmailAttributeType = "EMAIL";

        /// <summary>
        /// An arbitrary value, could hold mail-enabled-group name or distribution list.
        /// </summary>
        public const string TagAttributeType = "TAG";
        #endregion

        #region Directories - Unique user identifier scopes

        /// <summary>
        /// Directory scopes used only for OID attributes; matched case-sensitively by CcCustomer
        /// and AdGuid.
        /// </summary>
        public const string AadDirectory = "azuread";

        public const string AdDirectory = "ad";

        #endregion

        #region Members

        /// <summary>
        /// A null scope is kept as an empty string, so ToString and Equals never see null here.
        /// </summary>
        private readonly string _scope;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor - for derived classes, creating objects from our string format
        /// </summary>
        /// <param name="attributeType">The type of user attribute</param>
        /// <param name="scope">Archetype/Domain -or- Object Directory</param>
        /// <param name="value">The actual atribute value</param>
        protected UniversalUserAttribute(string attributeType, string scope, string value)
        {
            // A blank type is rejected, so AttributeType is never empty; a null scope is accepted.
            if (string.IsNullOrWhiteSpace(attributeType))
            {
                throw new ArgumentNullException("attributeType");
            }

            // An empty value is allowed here but refused by every Create method.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.AttributeType = attributeType;
            this._scope = scope ?? string.Empty;
            this.Value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the attribute type. For example UPN, SID or OID
        /// </summary>
        public string AttributeType { get; }

        /// <summary>
        /// Gets the attribute value
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Gets the archetype/domain. For example &lt;customer&gt;/&lt;domain&gt; to identify the domain of the user
        /// </summary>
        public string AthenaCustomer
        {
            get
            {
                // Scope reads as a customer for every type except OID.
                return this.IsOid ? null : this._scope;
            }
        }

        /// <summary>
        /// Gets the object directory that guarantees every OID is unique through some well know namespace such as AAD or AD
        /// </summary>
        public string Directory
        {
            get
            {
                // Scope reads as a directory only for OID.
                return this.IsOid ? this._scope : null;
            }
        }

        /// <summary>
        /// Gets the Obrotro Cloud Customer Id part of this value if scope=ad, value=&lt;ObrotroCloudCustomerId&gt;:&lt;guid&gt;
        /// </summary>
        public string CcCustomer
        {
            // For an AD OID "<ccCustomerId>:<guid>", e.g. "cc1:1234" gives "cc1". Null when the
            // value does not split into exactly two parts on ':'.
            get
            {
                if (!this.IsOid || this.Value == null || !AdDirectory.Equals(this.Directory))
                {
                    return null;
                }
                string[] ccCustomerIdToGuidTokens = this.Value.Split(':');
                return ccCustomerIdToGuidTokens.Length == 2 ? ccCustomerIdToGuidTokens[0] : null;
            }
        }

        /// <summary>
        /// Second part of an AD OID value, e.g. "cc1:1234" gives "1234"; null for any other shape
        /// or directory.
        /// </summary>
        public string AdGuid
        {
            get
            {
                if (!this.IsOid || this.Value == null || !AdDirectory.Equals(this.Directory))
                {
                    return null;
                }

                string[] ccCustomerIdToGuidTokens = this.Value.Split(':');
                return ccCustomerIdToGuidTokens.Length == 2 ? ccCustomerIdToGuidTokens[1] : null;
            }
        }

        #endregion

        #region String format for logging and persistence

        /// <summary>
        /// E.g. UPN with scope "cust/dom" and value "a@b" gives "UPN:/cust/dom/a@b". FromString
        /// cannot read this back when the scope or value holds '/'.
        /// </summary>
        public override string ToString()
        {
            return this.AttributeType + ":/" + this._scope + "/" + this.Value;
        }

        #endregion

        #region Static constructors

        /// <summary>
        /// Throws ArgumentNullException for a blank identifier; the customer may be null and is
        /// then stored as empty.
        /// </summary>
        public static UniversalUserAttribute CreateUpn(string athenaCustomer, string upn)
        {
            if (string.IsNullOrWhiteSpace(upn))
            {
                throw new ArgumentNullException("upn");
            }

            return new UniversalUserAttribute(UpnAttributeType, athenaCustomer, upn);
        }

        public static UniversalUserAttribute CreateSecurityIdentifer(string athenaCustomer, string sid)
        {
            if (string.IsNullOrWhiteSpace(sid))
            {
                throw new ArgumentNullException("sid");
            }

            return new UniversalUserAttribute(SidAttributeType, athenaCustomer, sid);
        }

        public static UniversalUserAttribute CreateEmail(string athenaCustomer, string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentNullException("email");
            }

            return new UniversalUserAttribute(EmailAttributeType, athenaCustomer, email);
        }

        public static UniversalUserAttribute CreateTag(string athenaCustomer, string tag)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                throw new ArgumentNullException("tag");
            }

            return new UniversalUserAttribute(TagAttributeType, athenaCustomer, tag);
        }

        /// <summary>
        /// The value is stored unchanged, with no check for ':'.
        /// </summary>
        public static UniversalUserAttribute CreateAadOid(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException("value");
            }

            return new UniversalUserAttribute(OidAttributeType, AadDirectory, value);
        }

        /// <summary>
        /// Both parts are required; they are joined with ':' so CcCustomer and AdGuid can split
        /// them again.
        /// </summary>
        public static UniversalUserAttribute CreateAdOid(string ccCustomerId, string userGuid)
        {
            if (string.IsNullOrWhiteSpace(ccCustomerId))
            {
                throw new ArgumentNullException("ccCustomerId");
            }

            if (string.IsNullOrWhiteSpace(userGuid))
            {
                throw new ArgumentNullException("userGuid");
            }

            return new UniversalUserAttribute(OidAttributeType, AdDirectory, ccCustomerId + ":" + userGuid);
        }

        /// <summary>
        /// Parses "TYPE:/scope/value". Throws ArgumentOutOfRangeException unless there are exactly
        /// three '/' segments and the first is at least two characters ending in ':'.
        /// </summary>
        public static UniversalUserAttribute FromString(string attributeString)
        {
            if (string.IsNullOrWhiteSpace(attributeString))
            {
                throw new ArgumentNullException("attributeString");
            }

            string[] stringTokens = attributeString.Split('/');
            if ((stringTokens.Length != 3) || (stringTokens[0].Length < 2) || !stringTokens[0].EndsWith(":"))
            {
                throw new ArgumentOutOfRangeException("attributeString");
            }

            // Strips the trailing ':' from the type; e.g. "SID:/c/d" gives type "SID", scope "c",
            // value "d".
            return new UniversalUserAttribute(stringTokens[0].Substring(0, stringTokens[0].Length - 1), stringTokens[1], stringTokens[2]);
        }

        #endregion

        #region Type checkers

        /// <summary>
        /// Type checks are ordinal and case-sensitive, so a parsed "upn" is not IsUpn.
        /// </summary>
        public bool IsUpn
        {
            get
            {
                return UpnAttributeType.Equals(this.AttributeType);
            }
        }

        public bool IsSid
        {
            get
            {
                return SidAttributeType.Equals(this.AttributeType);
            }
        }

        public bool IsOid
        {
            get
            {
                return OidAttributeType.Equals(this.AttributeType);
            }
        }

        public bool IsGuid
        {
            get
            {
                return GuidAttributeType.Equals(this.AttributeType);
            }
        }

        public bool IsEmail
        {
            get
            {
                return EmailAttributeType.Equals(this.AttributeType);
            }
        }

        public bool IsTag
        {
            get
            {
                return TagAttributeType.Equals(this.AttributeType);
            }
        }

        #endregion

        #region GetHashCode/Equals

        /// <summary>
        /// A type check comes before the reference check, so null and other types return false.
        /// </summary>
        public override bool Equals(object other)
        {
            var otherAsUniversalUserAttribute = other as UniversalUserAttribute;
            if (otherAsUniversalUserAttribute == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(otherAsUniversalUserAttribute.AttributeType, this.AttributeType)
                   && Equals(otherAsUniversalUserAttribute._scope, this._scope)
                   && Equals(otherAsUniversalUserAttribute.Value, this.Value);
        }

        /// <summary>
        /// Uses the same three fields as Equals, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (this.AttributeType != null ? this.AttributeType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this._scope != null ? this._scope.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Value != null ? this.Value.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion

    }
}
