/*
 * Pairs a role name with a Windows group, that group's SID and a list of certificate thumbprints.
 * The constructor starts with an empty thumbprint list and leaves the SID null.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// Defines role type
    /// </summary>
    public class Role : IConfigObject
    {
        public string Name { get; set; }
        public string WindowsGroupName { get; set; }
        public string WindowsGroupSid { get; set; }
        public Thumbprints Thumbprints { get; set; }

        public Role(string name, string windowsGroupName)
        {
            Name = name;
            WindowsGroupName = windowsGroupName;
            Thumbprints = new Thumbprints();
        }

        /// <summary>
        /// The clone gets its own thumbprint list, built by cloning each thumbprint.
        /// </summary>
        public Role Clone()
        {
            var role = new Role(Name, WindowsGroupName)
                            {
                                WindowsGroupSid = WindowsGroupSid, 
                                Thumbprints = Thumbprints.Clone()
                            };

            return role;
        }
    }
}
