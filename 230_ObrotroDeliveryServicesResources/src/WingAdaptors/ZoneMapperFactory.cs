/*
 * Produces zone mappers that pair the requester's zone preferences with a fixed zone-to-farm map.
 * The map is supplied once and shared by every mapper. GetMapper reads preferences from the
 * current HTTP context on each call and keeps only the zones the map knows. When the map has no
 * entries, it returns a shared empty mapper instead.
 */
using Obrotro.DeliveryServices.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ZoneMapperFactory
    {
        private readonly Dictionary<string, HashSet<string>> zoneMap;
        /// <summary>
        /// Shared by every factory for the empty-map case, built with no zones and an empty map.
        /// </summary>
        private static readonly ZoneMapper NullZoneMapper = new ZoneMapper(new string[0], new Dictionary<string, HashSet<string>>());
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper.Tracer;

        public ZoneMapperFactory(Dictionary<string, HashSet<string>> zoneNameToFarmNameMap)
        {
            if (zoneNameToFarmNameMap == null)
                throw new ArgumentNullException("zoneNameToFarmNameMap");

            // Guarded so the map dump string is only built when verbose tracing is on.
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[ZoneMapperFactory::Ctor()] Map\r\n{0}", string.Join("\r\n", zoneNameToFarmNameMap.Select(kvp => string.Format("\t'{0}' -> '{1}'", kvp.Key, string.Join(", ", kvp.Value)))));
            }

            // Stored as given, so later changes the caller makes to this dictionary are seen by
            // every mapper.
            this.zoneMap = zoneNameToFarmNameMap;
        }

        public IZoneMapper GetMapper()
        {
            // If the farm-zone map is empty we'll just return an empty mapper. We'll never have attached zone preferences in that case.
            if (this.zoneMap.Count == 0)
            {
                Tracer.WriteVerbose("[ZoneMapperFactory::GetMapper] Return null mapper. Map.Count={0}", this.zoneMap.Count);

                return NullZoneMapper;
            }

            // Where keeps the preference order, so unknown zones drop out while the rest stay
            // ranked as the request gave them.
            string[] zones = com.obrotro.wing.util.ZonesPreferenceUtils.GetZonePreferencesFromCurrentHttpContext().Where(zn => this.zoneMap.ContainsKey(zn)).ToArray();
            Tracer.WriteVerbose("[ZoneMapperFactory::GetMapper] Zones: {0}", string.Join(", ", zones));

            return new ZoneMapper(zones, this.zoneMap);
        }
    }
}
