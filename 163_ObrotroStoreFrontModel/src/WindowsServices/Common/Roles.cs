/*
 * A list of roles. Clone builds a new list and adds a Clone of each role in order, so no Role is
 * shared between the two lists.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class collection of roles
    /// </summary>
    public class Roles : List<Role>, IConfigObject
    {
        public Roles Clone()
        {
            var clonedRoles = new Roles();
            ForEach(role => clonedRoles.Add(role.Clone()));
            return clonedRoles;
        }
    }
}
