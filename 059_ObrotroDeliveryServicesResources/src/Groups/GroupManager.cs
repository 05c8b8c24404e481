/*
 * Blanks out DTO attributes that no requested attribute group lists. Groups come from every
 * IAttributeGroup in service location, loaded once and keyed by lowercased name. Group names match
 * case-insensitively, while attribute keys compare with the HashSet default comparer. No groups or
 * "all" leaves the DTO untouched, unknown names are traced and skipped, and the id element is
 * always kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Groups
{
    public class GroupManager
    {
        /// <summary>
        /// Compared against lowercased requests, so "ALL" or "All" also disables filtering.
        /// </summary>
        public static readonly string All = "all";
        private readonly object lockObject = new object();
        private readonly Tracer Tracer = TraceHelper.Tracer;
        private Dictionary<string, HashSet<string>> registeredGroups;

        public void FilterOutResourceAttributes(ResourceDto resourceDto, IEnumerable<string> groupNames)
        {
            var groupsToKeep = GetAllowedAttributesSet(groupNames);
            if (groupsToKeep == null)
            {
                return;
            }

            // Keys are copied with ToArray before any assignment, so the loop never enumerates the
            // collection it changes. Filtered attributes are set to null, not removed. Example:
            // allowed {name, icon, id}, so a "desc" key becomes null.
            foreach (var key in resourceDto.Keys.Where(prop => !groupsToKeep.Contains(prop)).ToArray())
            {
                resourceDto[key] = null;
            }
        }

        /// <summary>
        ///     Gets the set of allowed attributes or null if all are allowed.
        /// </summary>
        private HashSet<string> GetAllowedAttributesSet(IEnumerable<string> rawGroupNames)
        {
            if (rawGroupNames.IsNullOrEmpty())
            {
                return null;
            }

            // Lazy projection, enumerated twice: once by Contains and once by the loop.
            var groupNames = rawGroupNames.Select(g => g.ToLowerInvariant());
            if (groupNames.Contains(All))
            {
                return null;
            }

            var registeredGroups = GetRegisteredGroups();

            var allowedAttrs = new HashSet<string>();
            foreach (var groupName in groupNames)
            {
                HashSet<string> attributes = registeredGroups.GetOrDefault(groupName);
                if (attributes == null)
                {
                    // An unknown name adds nothing; if every name is unknown, only the id
                    // survives.
                    Tracer.WriteVerbose("unrecognized group name: {0}", groupName);
                }
                else
                {
                    allowedAttrs.UnionWith(attributes);
                }
            }

            // Added after the union so a filtered DTO keeps its id even when no group lists it.
            allowedAttrs.Add(BaseResourceDtoExtensions.IdElement);
            return allowedAttrs;
        }

        private Dictionary<string, HashSet<string>> GetRegisteredGroups()
        {
            if (registeredGroups == null)
            {
                // The first check skips the lock once the dictionary is loaded; the second inside
                // the lock lets only one thread build it.
                lock (lockObject)
                {
                    if (registeredGroups == null)
                    {
                        var groups = ServiceLocation.GetAllInstances<IAttributeGroup>();
                        // ToDictionary throws on two groups whose lowercased names match;
                        // registeredGroups then stays null and the next call retries.
                        registeredGroups = groups.ToDictionary(p => p.Name.ToLowerInvariant(),
                            p => new HashSet<string>(p.Attributes));
                    }
                }
            }

            return registeredGroups;
        }
    }
}
