using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.StoreFront.Model.WindowsServices.Common;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// A role of an endpoint's authorization:
    /// &lt;add name="" windowsGroup="" windowsGroupSid=""&gt;&lt;thumbprints&gt;...&lt;/thumbprints&gt;&lt;/add&gt;
    /// </summary>
    public class RoleElement : ConfigurationElement
    {
        public const string NamePropertyName = "name";

        public const string WindowsGroupPropertyName = "windowsGroup";

        public const string WindowsGroupSidPropertyName = "windowsGroupSid";

        public const string ThumbprintsPropertyName = "thumbprints";

        [ConfigurationProperty(NamePropertyName, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(WindowsGroupPropertyName, IsRequired = false)]
        public string WindowsGroup
        {
            get { return (string)this[WindowsGroupPropertyName]; }
            set { this[WindowsGroupPropertyName] = value; }
        }

        [ConfigurationProperty(WindowsGroupSidPropertyName, IsRequired = false)]
        public string WindowsGroupSid
        {
            get { return (string)this[WindowsGroupSidPropertyName]; }
            set { this[WindowsGroupSidPropertyName] = value; }
        }

        [ConfigurationProperty(ThumbprintsPropertyName, IsRequired = false)]
        public ThumbprintElementCollection Thumbprints
        {
            get { return (ThumbprintElementCollection)this[ThumbprintsPropertyName]; }
        }

        /// <summary>
        /// The SID, when given, wins over the group name; either one must resolve to an account, or
        /// the role definition throws.
        /// </summary>
        public RoleDefinitionBase CreateRoleDefinition()
        {
            var role = new RoleDefinitionBase { Name = Name };
            if (!string.IsNullOrEmpty(WindowsGroupSid))
            {
                role.SetWindowsGroupSid(WindowsGroupSid);
            }
            else if (!string.IsNullOrEmpty(WindowsGroup))
            {
                role.SetWindowsGroupName(WindowsGroup);
            }
            role.SetThumbprintStrings(Thumbprints.Values());
            return role;
        }
    }

    public class RoleElementCollection : ConfigurationElementCollection<string, RoleElement>
    {
        public void Set(Roles roles)
        {
            Clear();
            foreach (var role in roles)
            {
                var element = new RoleElement { Name = role.Name, WindowsGroup = role.WindowsGroupName, WindowsGroupSid = role.WindowsGroupSid };
                element.Thumbprints.Set(role.Thumbprints);
                Add(element);
            }
        }

        public Roles Get()
        {
            var roles = new Roles();
            roles.AddRange(Entries().Select(r => new Role(r.Name, r.WindowsGroup) { WindowsGroupSid = r.WindowsGroupSid, Thumbprints = r.Thumbprints.Get() }));
            return roles;
        }
    }
}
