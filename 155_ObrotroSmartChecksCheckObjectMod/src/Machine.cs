/*
 * Describes a machine target by its fully qualified name, several optional Guid identifiers and a
 * set of role flags. Each of these is held in its own property container, registered under a fixed
 * name in the constructor. The public properties read and write through those containers, so the
 * containers' conversion rules decide what is stored: default Guids become null, and roles are
 * masked to the defined flags. The raw form of the roles is an array of lowercase role names,
 * which the XdRoles getter joins and parses back into flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class Machine : Entity
    {
        private NonWhiteSpaceStringPropertyContainer mFQDNPropertyContainer;
        private GuidPropertyContainer mXdSiteIdPropertyContainer;
        private GuidPropertyContainer mXdSiteConfigIdPropertyContainer;
        private GuidPropertyContainer mXdSiteBrokerIdPropertyContainer;
        private GuidPropertyContainer mXdMcatIdPropertyContainer;
        private GuidPropertyContainer mXdDgrpIdPropertyContainer;
        private RolesPropertyContainer mRolesPropertyContainer;

        private const string PROPERTY_NAME_FQDN = "fqdn";
        private const string PROPERTY_NAME_XDSITEID = "xdSiteId";
        private const string PROPERTY_NAME_XDSITECONFIGID = "xdSiteConfigId";
        private const string PROPERTY_NAME_XDSITEBROKERID = "xdSiteBrokerId";
        private const string PROPERTY_NAME_XDMCATID = "xdMcatId";
        private const string PROPERTY_NAME_XDDGRPID = "xdDgrpId";
        private const string PROPERTY_NAME_XDROLES = "xdRoles";

        /// <summary>
        /// Flag values are distinct powers of two, so a machine can hold several roles at once, and
        /// NONE (zero) means no role.
        /// </summary>
        [Flags]
        public enum
        Roles
        {
            NONE = 0,
            DDC = 0x01,
            VDA = 0x02,
            LS = 0x04,
            SF = 0x8, //Store front
            PVS = 0x10, //Provisioning services server
            UPS = 0x20 //User profile service
        }


        public
        Machine(string fqdn)
        {
            // All seven containers are created and registered before FQDN is assigned below, since
            // the FQDN setter writes straight into its container.
            this.AddProperty(PROPERTY_NAME_FQDN, mFQDNPropertyContainer = new NonWhiteSpaceStringPropertyContainer(), true, false);
            this.AddProperty(PROPERTY_NAME_XDSITEID, mXdSiteIdPropertyContainer = new GuidPropertyContainer());
            this.AddProperty(PROPERTY_NAME_XDSITECONFIGID, mXdSiteConfigIdPropertyContainer = new GuidPropertyContainer());
            this.AddProperty(PROPERTY_NAME_XDSITEBROKERID, mXdSiteBrokerIdPropertyContainer = new GuidPropertyContainer());
            this.AddProperty(PROPERTY_NAME_XDMCATID, mXdMcatIdPropertyContainer = new GuidPropertyContainer());
            this.AddProperty(PROPERTY_NAME_XDDGRPID, mXdDgrpIdPropertyContainer = new GuidPropertyContainer());
            this.AddProperty(PROPERTY_NAME_XDROLES, mRolesPropertyContainer = new RolesPropertyContainer());

            FQDN = fqdn;
        }

        public string FQDN
        {
            get
            {
                return (mFQDNPropertyContainer.Value);
            }
            private set
            {
                // The setter rejects a blank name itself, where the container alone would only
                // turn it into null, so a Machine cannot be built without a name.
                if (String.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Value cannot be null, empty or whitespace", "value");
                }
                mFQDNPropertyContainer.Value = value;
            }
        }


        public Guid? XdSiteId 
        {
            get
            {  
                return (mXdSiteIdPropertyContainer.Value); 
            }
            set 
            {
                mXdSiteIdPropertyContainer.Value = value;
            }
        }

        public Guid? XdSiteConfigId
        {
            get
            {
                return (mXdSiteConfigIdPropertyContainer.Value);
            }
            set
            {
                mXdSiteConfigIdPropertyContainer.Value = value;
            }
        }
        public Guid? XdSiteBrokerId
        {
            get
            {
                return (mXdSiteBrokerIdPropertyContainer.Value);
            }
            set
            {
                mXdSiteBrokerIdPropertyContainer.Value = value;
            }
        }
        public Guid? XdMcatId
        {
            get
            {
                return (mXdMcatIdPropertyContainer.Value);
            }
            set
            {
                mXdMcatIdPropertyContainer.Value = value;
            }
        }
        public Guid? XdDgrpId
        {
            get
            {
                return (mXdDgrpIdPropertyContainer.Value);
            }
            set
            {
                mXdDgrpIdPropertyContainer.Value = value;
            }
        }
        public Roles XdRoles
        {
            get
            {
                // Roles are read by key through the object's dictionary view; the entry is
                // expected to be the string array that RolesPropertyContainer's raw conversion
                // returns, or null when no role is set.
                object raw = ((System.Collections.IDictionary)this)[PROPERTY_NAME_XDROLES];
                if (raw != null)
                {
                    // Example: the array {"ddc","vda"} is joined to "ddc,vda", and a
                    // case-insensitive parse turns it into DDC | VDA.
                    return ((Roles)Enum.Parse(typeof(Roles), String.Join(",", raw as string[]), true));
                }
                return (Machine.Roles.NONE);
            }
            set
            {
                ((System.Collections.IDictionary)this)[PROPERTY_NAME_XDROLES] = value;
            }
        }
        private class RolesPropertyContainer : PropertyContainer<Roles>
        {
            static Roles ALLROLES;
            /// <summary>
            /// The mask is computed once for the type by OR-ing every enum member, which gives 0x3F
            /// for the six defined roles; a role added to the enum joins the mask automatically.
            /// </summary>
            static RolesPropertyContainer()
            {
                ALLROLES = Roles.NONE;
                foreach (Roles role in Enum.GetValues(typeof(Roles)).Cast<Roles>())
                {
                    ALLROLES |= role;
                }
            }

            protected override object 
            ValidateAndConvertToRawValue(ref Machine.Roles value)
            {
                // Example: 0x43 masked with 0x3F leaves 0x03, which yields {"ddc","vda"} below;
                // the masked value is also written back through ref.
                value = (value & ALLROLES);
                if (value != Roles.NONE)
                {
                    List<string> converted = new List<string>();

                    // Enum.GetValues lists members in ascending value order, so names come out in
                    // flag order, DDC first and UPS last.
                    foreach (Roles role in Enum.GetValues(typeof(Roles)).Cast<Roles>())
                    {
                        if (role != Roles.NONE)
                        {
                            if (value.HasFlag(role))
                            {
                                converted.Add(role.ToString().ToLower());
                            }
                        }
                    }
                    if (0 < converted.Count())
                    {
                        return (converted.ToArray());    
                    }
                }
                // NONE, or any value with no defined bits, has null as its raw form rather than an
                // empty array.
                return null;
            }

            protected override Roles ValidateAndConvertToValue(object value)
            {
                Roles result = Roles.NONE;
                if (value != null)
                {
                    var operandType = value.GetType();
                    if (operandType == typeof(Machine.Roles))
                    {
                        result = ((Roles)value) & ALLROLES;
                    }
                    else if (typeof(Int32).IsAssignableFrom(operandType))
                    {
                        // Only a boxed int reaches this branch; for example, 70 & 0x3F is 6, which
                        // gives VDA | LS.
                        result = (Roles)((Int32)value & (Int32)ALLROLES);
                    }
                    else if (operandType == typeof(string))
                    {
                        // A single name or a comma-separated list such as "ddc, sf" is parsed
                        // ignoring case; an unknown name makes Enum.Parse throw an
                        // ArgumentException.
                        result= ((Roles)Enum.Parse(typeof(Roles), (value as string), true))  & ALLROLES;
                    }
                    else if (operandType == typeof(string[]))
                    {
                        // The array is joined with commas first, the same shape the raw conversion
                        // produces, so a raw value parses back to the flags it came from.
                        string[] roles  = (value as string[]);
                        result = (((Roles)Enum.Parse(typeof(Roles), String.Join(",", roles), true)) & ALLROLES);
                    }
                    else
                    {
                        throw( new ArgumentException(string.Format("Value of type {0} is not supported", operandType)));
                    }
                }
                return result;
            }
        }
    }
}
