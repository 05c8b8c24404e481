/*
 * Picks the default farmset from a collection. It prefers a farmset named "Default", compared
 * without regard to case, and otherwise falls back to the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public static class FarmsetExtensions
    {
        public const string DefaultFarmsetName = "Default";

        public static Farmset DefaultFarmset(this IEnumerable<Farmset> farmsets)
        {
            // A null collection and an empty collection both give null rather than throwing.
            if (farmsets == null)
            {
                return null;
            }

            // Materialising the sequence once keeps it from being enumerated twice. For example,
            // ["Main","default"] returns "default", while ["Main","Backup"] returns "Main".
            var farmsetList = farmsets as IList<Farmset> ?? farmsets.ToList();
            if (!farmsetList.Any())
            {
                return null;
            }

            var farmset = farmsetList.FirstOrDefault(x => string.Equals(x.Name, DefaultFarmsetName, StringComparison.OrdinalIgnoreCase));

            if (farmset == null && farmsetList.Count > 0)
            {
                farmset = farmsetList[0];
            }

            return farmset;
        }
    }
}
