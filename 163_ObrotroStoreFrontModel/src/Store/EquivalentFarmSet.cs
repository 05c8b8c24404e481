using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Represents a set of EquivalentFarms in a StoreFront Store service
    /// </summary>
    public class EquivalentFarmSet : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        /// <summary>
        /// Gets or sets the EquivalentFarmSetName
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the EquivalentFarmSet LoadBalancing mode. If LoadBalance is false, the Farms in this set will be accessed
        /// in the order configured. Farms are added to this set in the order the Farms were specified.
        /// </summary>
        public LoadBalanceMode LoadBalanceMode { get; set; }

        /// <summary>
        /// Informs StoreFront that the Farms in this set host the same resources (applications and desktops) allowing StoreFront
        /// to perform optimiziations aggregating these Farms together. Setting this flag to  true  will  remove a per-farm lookup of information required 
        /// in order to enumerate the resources available in the store placing less load on the XenApp server farm resulting in more efficient enumeration. StoreFront takes 
        /// into account per application icon and folder information to enable an efficient combined store view.
        /// </summary>
        public bool FarmsAreIdentical { get; set; } 

        /// <summary>
        /// Gets or set the AggregationGroup Name that this farm set is a part of, used to measure utilization. See <seealso cref="FarmsAreIdentical"/>
        /// </summary>
        public string AggregationGroupName { get; set; }

        /// <summary>
        /// Gets the list of Farms that are considered 'primary' within this equivalent farm set
        /// </summary>
        public List<string> PrimaryFarms { get; private set; }

        /// <summary>
        /// Gets the list of Farms that are considered 'backup' within this equivalent farm set
        /// </summary>
        public List<string> BackupFarms { get; private set; }

        /// <summary>
        /// EquivalentFarm constructor
        /// </summary>
        public EquivalentFarmSet()
        {
            // The farm lists have private setters and are never null; only Clone replaces them.
            this.PrimaryFarms = new List<string>();
            this.BackupFarms = new List<string>();
            this.FarmsAreIdentical = false;
        }

        /// <summary>
        /// Sets the farm names to use as primary farms.
        /// </summary>
        /// <param name="farmNames">Farms to be used in the EquivalentFarmSet</param>
        public void SetPrimaryFarms(string[] farmNames)
        {
            if (farmNames == null)
                throw new ArgumentNullException("farmNames");
            // Duplicates are found with the default string equality, so names that differ only by
            // case both pass.
            if ((from n in farmNames
                 group n by n into c
                 where c.Count() > 1
                 select c).Any()) throw new ArgumentException("The Name contains duplicate Primary farm names");

            // Clear runs only after the checks pass, so a rejected call leaves the old list as it
            // was.
            this.PrimaryFarms.Clear();
            this.PrimaryFarms.AddRange(farmNames);
        }

        /// <summary>
        /// Adds the farm names to use as primary farms.
        /// </summary>
        /// <param name="farmNames">Farms to be used in the EquivalentFarmSet</param>
        public void AddPrimaryFarms(string[] farmNames)
        {
            if (farmNames == null)
                throw new ArgumentNullException("farmNames");
            if ((from n in farmNames
                 group n by n into c
                 where c.Count() > 1
                 select c).Any()) throw new ArgumentException("The Name contains duplicate Primary farm names");

            // Intersect is case-sensitive, and a farm may appear as both primary and backup
            // because the lists are not cross-checked.
            if (this.PrimaryFarms.Intersect(farmNames).Any()) throw new ArgumentException("The Primary farm name already exists");
            
            this.PrimaryFarms.AddRange(farmNames);
        }

        /// <summary>
        /// Sets the farm names to use as backup farms
        /// </summary>
        /// <param name="farmNames">Farms to be used as backup in the EquivalentFarmSet</param>
        public void SetBackupFarms(string[] farmNames)
        {
            if (farmNames == null)
                throw new ArgumentNullException("farmNames");
            if ((from n in farmNames
                 group n by n into c
                 where c.Count() > 1
                 select c).Any()) throw new ArgumentException("The Name contains duplicate Backup farm names");
            this.BackupFarms.Clear();
            this.BackupFarms.AddRange(farmNames);
        }

        /// <summary>
        /// Adds the farm names to use as backup farms
        /// </summary>
        /// <param name="farmNames">Farms to be used as backup in the EquivalentFarmSet</param>
        public void AddBackupFarms(string[] farmNames)
        {
            if (farmNames == null)
                throw new ArgumentNullException("farmNames");
            if ((from n in farmNames
                 group n by n into c
                 where c.Count() > 1
                 select c).Any()) throw new ArgumentException("The Name contains duplicate Backup farm names");
            if (this.BackupFarms.Intersect(farmNames).Any()) throw new ArgumentException("The Backup farm name already exists");

            // Backup names are appended in the given order after any existing ones.
            this.BackupFarms.AddRange(farmNames);
        }
          
public EquivalentFarmSet Clone()
        {

            var c = new EquivalentFarmSet
                {
                    Name = Name,
                    AggregationGroupName = AggregationGroupName,
                    FarmsAreIdentical = FarmsAreIdentical,
                    LoadBalanceMode = LoadBalanceMode,
                    PrimaryFarms = new List<string>(PrimaryFarms),
                    BackupFarms = new List<string>(BackupFarms)
                };
            return c;
        }

        public override string ToString()
        {
            return string.Format("{0},Identical:{1},Primary:{2},Backup:{3},{4}", this.Name, this.FarmsAreIdentical, this.PrimaryFarms.ToArrayString(","), this.BackupFarms.ToArrayString(","), this.LoadBalanceMode);
        }

        /// <summary>
        /// Validates the EquivalentFarmSet contains valid Farm entries that exist, throws exception 
        /// if not
        /// </summary>
        /// <param name="rootFeature">The store service the set belongs to</param>
        /// <exception cref="ConfigurationErrorsException">ConfigurationErrorsException based on the error response</exception>
        internal void Validate(StoreFrontConfiguration.Interfaces.IConfigBasedFeature rootFeature)
        {
            // The cast throws unless the root feature is a StoreService.
            StoreService store = (StoreService)rootFeature;

            List<string> allFarms = store.FarmsConfiguration.Farms.Select(frm => frm.FarmName).ToList();

            // Union removes exact duplicates across the primary and backup lists, so a farm listed
            // in both is reported once.
            List<string> allSetFarms = this.PrimaryFarms.Union(BackupFarms).ToList();

            // Existence is checked ignoring case: "farma" matches a configured "FarmA", even
            // though the add methods compare case-sensitively.
            List<string> missingFarms = allSetFarms.Except(allFarms, StringComparer.OrdinalIgnoreCase).ToList();

            // All missing farms go into one exception message, for example "contains farms X,Y".
            if (missingFarms.Any())
            {
                throw new ConfigurationErrorsException(string.Format("The EquivalentFarmSet '{0}' contains farms {1} that are not configured in the Store",
                                                                     this.Name, missingFarms.ToArrayString(",")));
            }
        }
    }
}
