using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.simpleaggregator
{
	/// <summary>
	/// A cursor that iterates over all farms in the aggregation, starting with primary farms.
	/// </summary>
	public class AllFarmCursor : IFarmCursor
	{
		readonly List<IProvider> sources;

		public AllFarmCursor(IEnumerable<AggregationGrouping> aggregationGroupings)
		{
			// as used by GatewayAggregator to search all farms which may contribute to an application
			if (aggregationGroupings == null)
			{
				throw new ArgumentNullException("aggregationGroupings");
			}

			// Primary farms come first in grouping order; a farm listed twice keeps only its first
			// place.
			var primaryOrderedFarms =
				aggregationGroupings
				.SelectMany(ag => ag.PrimaryFarmCollections.SelectMany(GetFarms))
				.DistinctPreservingOrder()
				.ToList();

			// Backup farms are de-duplicated only among themselves, so a farm that is also primary
			// is queried twice.
			var backupOrderedFarms =
				aggregationGroupings
				.SelectMany(efs => GetFarms(efs.BackupFarms))
				.DistinctPreservingOrder()
				.ToList();

			this.sources = primaryOrderedFarms.Concat(backupOrderedFarms).ToList();
		}

		protected static IEnumerable<IProvider> GetFarms(FarmsCollection farmsCollection)
		{
			return (farmsCollection != null) ?
				farmsCollection.GetOrderedFarms() :
				Enumerable.Empty<IProvider>();
		}

		public IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier)
		{
			// The query runs lazily, once per farm, each time the result is enumerated.
			return this.sources.Select(farmQuerier);
		}
	}
}
