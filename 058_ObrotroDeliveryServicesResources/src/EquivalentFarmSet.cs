using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// Describes the farms one resource can be served from. Every constructor ends in the
	/// five-argument one, which runs all the checks. The shorter ones pass true for
	/// farmsAreIdentical.
	/// </summary>
	public class EquivalentFarmSet
	{
		/// <param name="primaryFarm">
		/// A reference to the unit of resource. This may be a single Obrotro XenApp worker farm or resource pool. If there are multiple primary farms for an aggregated application, the aggregation group ID is the reference to the group of identical or equivalent published resources.
		/// </param>
		public EquivalentFarmSet(string primaryFarm) : this(new[] { primaryFarm }) { }

		/// <param name="primaryFarm">
		/// A reference to the unit of resource. This may be a single Obrotro XenApp worker farm or resource pool. If there are multiple primary farms for an aggregated application, the aggregation group ID is the reference to the group of identical or equivalent published resources.
		/// </param>
		/// <param name="aggregationGroup">
		/// The aggregation group ID is the reference to the group of identical or equivalent published resources.
		/// </param>
		public EquivalentFarmSet(string primaryFarm, string aggregationGroup) : this(new[]{ primaryFarm }, null, true, aggregationGroup) { }

		/// <param name="primaryFarms">
		/// A list of Obrotro XenApp worker farms to which this resource belongs
		/// </param>
		/// <param name="backupFarms">
		/// A list of Obrotro XenApp worker farms to which STA failover requests should be sent if none
		/// of the STAs associated with the (primary) farms in the resource farms respond.
		/// </param>
		/// <param name="loadBalance">
		/// Whether or not to load balance requests across multiple farms in the same resource
		/// </param>
		/// <param name="aggregationGroup">
		/// If there are multiple primary farms for an aggregated application, the aggregation group ID is the reference to the group of identical or equivalent published resources.
		/// </param>
		public EquivalentFarmSet(IEnumerable<string> primaryFarms, IEnumerable<string> backupFarms = null, bool loadBalance = true, string aggregationGroup = null) : this(primaryFarms, backupFarms, loadBalance, aggregationGroup, true) { }

		/// <param name="primaryFarms">
		/// A list of Obrotro XenApp worker farms to which this resource belongs
		/// </param>
		/// <param name="backupFarms">
		/// A list of Obrotro XenApp worker farms to which STA failover requests should be sent if none of the STAs associated with the (primary) farms in the resource farms respond.
		/// </param>
		/// <param name="loadBalance">
		/// Whether or not to load balance requests across multiple farms in the same resource
		/// </param>
		/// <param name="aggregationGroup">
		/// If there are multiple primary farms for an aggregated application, the aggregation group ID is the reference to the group of identical or equivalent published resources.
		/// </param>
		/// <param name="farmsAreIdentical">
		/// Indicates whether the primary farms are identical, meaning that a resource ID published in one farm is also published in the other farms.
		/// If this is set to false the set is required to have a defined aggregation group which indicates that the farms are equivalent rather than identical.
		/// </param>
		public EquivalentFarmSet(IEnumerable<string> primaryFarms, IEnumerable<string> backupFarms, bool loadBalance, string aggregationGroup, bool farmsAreIdentical)
		{
			// The list is copied first so the checks below count a fixed list. A null sequence
			// becomes an empty list and then fails the next check.
			PrimaryFarms = ToReadOnlyList(primaryFarms);

			// At least one primary farm is required, so null or an empty sequence throws.
			if (PrimaryFarms.Count == 0)
			{
				throw new System.ArgumentOutOfRangeException("primaryFarms");
			}

			// Two or more primary farms need an aggregation group that joins them as one resource.
			// For example, two farms with a null or empty group throw. Both this check and the one
			// above name primaryFarms in the exception.
			if (PrimaryFarms.Count > 1 && string.IsNullOrEmpty(aggregationGroup))
			{
				throw new System.ArgumentOutOfRangeException("primaryFarms");
			}

			// A null or empty group skips the character check. A group such as "Sales/EU" throws
			// because of the slash.
			if (!string.IsNullOrEmpty(aggregationGroup) && !aggregationGroup.All(IsLegalAggregationGroupCharacter))
			{
				throw new System.ArgumentOutOfRangeException("aggregationGroup");
			}

			// Backup farms may be null or empty. Either way the property becomes an empty
			// read-only list and is never null.
			BackupFarms = ToReadOnlyList(backupFarms);
			LoadBalance = loadBalance;
			AggregationGroup = aggregationGroup;
			FarmsAreIdentical = farmsAreIdentical;
		}

		/// <summary>
		/// The aggregation group ID is the reference to the group of identical or equivalent
		/// published resources.
		/// </summary>
		public string AggregationGroup { get; private set; }

		/// <summary>
		/// List of Obrotro XenApp worker farms to which this resource belongs
		/// </summary>
		public IReadOnlyList<string> PrimaryFarms { get; private set; }

		/// <summary>
		/// List of Obrotro XenApp worker farms to which STA failover requests should be sent if none
		/// of the STAs associated with the (primary) farms in the resource farms respond.
		/// </summary>
		public IReadOnlyList<string> BackupFarms { get; private set; }

		/// <summary>
		/// Whether or not to load balance requests across multiple farms in the same resource
		/// </summary>
		public bool LoadBalance { get; private set; }

		/// <summary>
		/// Indicates whether the primary farms are identical, meaning that a resource ID published in one farm is also
		/// published in the other farms.
		/// If this is set to false the set is required to have a defined aggregation group which indicates that the farms
		/// are equivalent rather than identical.
		/// </summary>
		public bool FarmsAreIdentical { get; private set; }


		/// <summary>
		/// A new list is made so later changes to the caller's sequence cannot reach this set.
		/// </summary>
		private static IReadOnlyList<T> ToReadOnlyList<T>(IEnumerable<T> values)
		{
			return new List<T>(values ?? Enumerable.Empty<T>()).AsReadOnly();
		}

		private static bool IsLegalAggregationGroupCharacter(char ch)
		{
			// "Aggregation group names must not contain the following characters: / \"
			return !(ch == '/' || ch == '\\');
		}
	}
}
