/*
 * Gives Resource typed accessors for its attributes. Each pair reads and writes one fixed key
 * through GetAttributeValue and SetAttributeValue for single values, or through GetAttributeValues
 * and SetAttributeValues for lists. The key string is the only link between a getter and its
 * setter, so changing one side breaks reads of data the other wrote. GetEnabled defaults to true,
 * and the bool? flags read as false when unset. The keyword tests read the raw attribute values
 * and compare them ignoring case.
 */
using com.obrotro.wi.types;
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// Typed getters and setters over the resource's "Obrotro."-prefixed attributes; most getters
    /// return null when the attribute is not set.
    /// </summary>
    public static class ResourceAttributeExtensions
    {
        /// <summary>
        /// Id and AggregationId are stored under separate keys; nothing here ties the aggregation
        /// id to the id or checks its format against AggregatedResourceId.
        /// </summary>
        public static string GetId(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.Id", null);
        }
        public static void SetId(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.Id", value);
        }
        public static string GetAggregationId(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.AggregationId", null);
        }
        public static void SetAggregationId(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.AggregationId", value);
        }	
        public static string GetDisplayPath(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.DisplayPath", null);
        }
        public static void SetDisplayPath(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.DisplayPath", value);
        }
        public static string GetDisplayName(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.DisplayName", null);
        }
        public static void SetDisplayName(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.DisplayName", value);
        }
        public static Icon GetDisplayIcon(this Resource resource)
        {
            return resource.GetAttributeValue<Icon>("Obrotro.DisplayIcon", null);
        }
        public static void SetDisplayIcon(this Resource resource, Icon value)
        {
            resource.SetAttributeValue("Obrotro.DisplayIcon", value);
        }
        /// <summary>
        /// Icons are stored as a multi-valued attribute, one entry per icon, and read back as an
        /// array; MultiImageIconInfo follows the same pattern with IconType entries.
        /// </summary>
        public static Icon[] GetMultiImageIcons(this Resource resource)
        {
            return resource.GetAttributeValues<Icon>("Obrotro.MultiImageIcon");
        }
        public static void SetMultiImageIcons(this Resource resource, IEnumerable<Icon> value)
        {
            resource.SetAttributeValues("Obrotro.MultiImageIcon", value);
        }
		/// <summary>
		/// Unlike MultiImageIcons, the whole collection is stored as one attribute value rather
		/// than as a list of values.
		/// </summary>
		public static IEnumerable<object> GetMultiImageCollection(this Resource resource)
		{
			return resource.GetAttributeValue<IEnumerable<object>>("Obrotro.MultiImageCollection", null);
		}
		public static void SetMultiImageCollection(this Resource resource, IEnumerable<Object> value)
		{
			resource.SetAttributeValue("Obrotro.MultiImageCollection", value);
		}
        public static IconType[] GetMultiImageIconsInfo(this Resource resource)
        {
            return resource.GetAttributeValues<IconType>("Obrotro.MultiImageIconInfo");
        }
        public static void SetMultiImageIconsInfo(this Resource resource, IEnumerable<IconType> value)
        {
            resource.SetAttributeValues("Obrotro.MultiImageIconInfo", value);
        }
        /// <summary>
        /// FullIconHash and FullIconData are separate keys and neither setter touches the other, so
        /// a caller that replaces the icon data must set the hash as well.
        /// </summary>
        public static string GetFullIconHash(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.FullIconHash", null);
        }
        public static void SetFullIconHash(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.FullIconHash", value);
        }
        public static IcoData GetFullIconData(this Resource resource)
        {
            return resource.GetAttributeValue<IcoData>("Obrotro.FullIconData", null);
        }
        public static void SetFullIconData(this Resource resource, IcoData value)
        {
            resource.SetAttributeValue("Obrotro.FullIconData", value);
        }
        public static string GetImageUrl(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.ImageUrl", null);
        }
        public static void SetImageUrl(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.ImageUrl", value);
        }
        public static string GetDescription(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.Description", null);
        }
        public static void SetDescription(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.Description", value);
        }
        /// <summary>
        /// OriginalDesc is a different key from Description, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public static string GetOriginalDescription(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.OriginalDesc", null);
        }
        public static void SetOriginalDescription(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.OriginalDesc", value);
        }
        public static string GetNameOfSource(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.NameOfSource", null);
        }
        public static void SetNameOfSource(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.NameOfSource", value);
        }
        public static string GetAggregationGroup(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.AggregationGroup", null);
        }
        public static void SetAggregationGroup(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.AggregationGroup", value);
        }
        public static FarmType GetTypeOfSource(this Resource resource)
        {
            return resource.GetAttributeValue<FarmType>("Obrotro.TypeOfSource", null);
        }
        public static void SetTypeOfSource(this Resource resource, FarmType value)
        {
            resource.SetAttributeValue("Obrotro.TypeOfSource", value);
        }
        public static string GetIdAtSource(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.IdAtSource", null);
        }
        public static void SetIdAtSource(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.IdAtSource", value);
        }
        /// <summary>
        /// The key is spelled AccessURL with an uppercase URL; when reading this attribute
        /// elsewhere, match the key string rather than the method name.
        /// </summary>
        public static string GetAccessUrl(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.AccessURL", null);
        }
        public static void SetAccessUrl(this Resource resource, string value)
        {
            resource.SetAttributeValue("Obrotro.AccessURL", value);
        }
        /// <summary>
        /// Unlike the other getters, a resource with no Enabled attribute counts as enabled.
        /// </summary>
        public static bool GetEnabled(this Resource resource)
        {
            return resource.GetAttributeValue<bool>("Obrotro.Enabled", true);
        }
        public static void SetEnabled(this Resource resource, bool value)
        {
            resource.SetAttributeValue("Obrotro.Enabled", value);
        }

		// Sorted when fetching so that results are deterministic
		public static string[] GetResourceTypes(this Resource resource)
		{
			// The array returned here is sorted in place with the default string comparer, which
			// is culture-sensitive. A null result, meaning no types are set, is returned without
			// sorting.
			var result = resource.GetAttributeValues<string>("Obrotro.ResourceType");
			if (result != null)
				Array.Sort(result);
			return result;
		}
		/// <summary>
		/// Values are stored in the order given; only the getter sorts them.
		/// </summary>
		public static void SetResourceTypes(this Resource resource, IEnumerable<string> values)
		{
			resource.SetAttributeValues("Obrotro.ResourceType", values);
		}
        public static string[] GetKeywords(this Resource resource)
        {
            return resource.GetAttributeValues<string>("Obrotro.Keywords");
        }
        public static void SetKeywords(this Resource resource, IEnumerable<string> value)
        {
            resource.SetAttributeValues("Obrotro.Keywords", value);
        }
        /// <summary>
        /// A null keyword never matches.
        /// </summary>
        public static bool HasKeyword(this Resource resource, string keyword)
        {
            if( keyword == null )
            {
                return false;
            }
            // Reads the raw values through the indexer rather than GetKeywords, and OfType below
            // skips any entry that is not a string.
            var keywordValues = resource["Obrotro.Keywords"];

            if( keywordValues.IsNullOrEmpty() ) 
            {
                return false;
            }

            // The match is ordinal and ignores case, so a stored "VDI" matches "vdi", but no
            // culture-specific case folding is applied.
            return keywordValues.OfType<string>().Any(kw =>
                                                          {
                                                              return string.Compare(kw, keyword, StringComparison.OrdinalIgnoreCase) == 0;
                                                          });
        }

        /// <summary>
        /// A null or empty test list gives false before the resource is read, and no stored
        /// keywords also gives false.
        /// </summary>
        public static bool HasAnyKeyword(this Resource resource, IEnumerable<string> keywordsToTest)
        {
            if (keywordsToTest.IsNullOrEmpty())
            {
                return false;
            }
            var keywordValues = resource["Obrotro.Keywords"];
            if (keywordValues.IsNullOrEmpty())
            {
                return false;
            }

            // Each stored keyword is checked against every test keyword, so the cost is the
            // product of the two counts; the first case-insensitive match ends the search.
            return keywordValues.OfType<string>()
                .Any(kw => keywordsToTest.Any(keywordToTest => string.Compare(kw, keywordToTest, StringComparison.OrdinalIgnoreCase) == 0));
        }

		/// <summary>
		/// Null may be stored; the getter below treats a stored null and an absent attribute alike.
		/// </summary>
		public static void SetIsAutoProvisioned(this Resource resource, bool? value)
		{
			resource.SetAttributeValue("Obrotro.IsAutoProvisioned", value);
		}
		public static bool GetIsAutoProvisioned(this Resource resource)
		{
			// Reads the value as bool? so that an absent attribute and a stored null both come
			// back as false.
			return resource.GetAttributeValue<bool?>("Obrotro.IsAutoProvisioned", default(bool?)) ?? false;
		}

		public static void SetIsMandatory(this Resource resource, bool? value)
		{
			resource.SetAttributeValue("Obrotro.IsMandatory", value);
		}
		public static bool GetIsMandatory(this Resource resource)
		{
			return resource.GetAttributeValue<bool?>("Obrotro.IsMandatory", default(bool?)) ?? false;
		}
        
        /// <summary>
        /// The methods are named IsTreatAsApp, but the key is TreatAsApp.
        /// </summary>
        public static void SetIsTreatAsApp(this Resource resource, bool? value)
		{
			resource.SetAttributeValue("Obrotro.TreatAsApp", value);
		}
		public static bool GetIsTreatAsApp(this Resource resource)
		{
			return resource.GetAttributeValue<bool?>("Obrotro.TreatAsApp", default(bool?)) ?? false;
		}

        /// <summary>
        /// Product, RestrictPoPs and FeedGuid share their names with properties of
        /// GatewayServiceContext; these accessors only store the strings on the resource and do not
        /// fill that context.
        /// </summary>
        public static void SetProduct(this Resource resource, string value)
        {
            resource.SetAttributeValue<String>("Obrotro.Product", value);
        }

        public static string GetProduct(this Resource resource)
        {
            return resource.GetAttributeValue<String>("Obrotro.Product", null);
        }

        public static void SetRestrictPoPs(this Resource resource, string value)
        {
            resource.SetAttributeValue<String>("Obrotro.RestrictPoPs", value);
        }

        public static string GetRestrictPoPs(this Resource resource)
        {
            return resource.GetAttributeValue<String>("Obrotro.RestrictPoPs", null);
        }

        public static void SetFeedGuid(this Resource resource, string value)
        {
            resource.SetAttributeValue<String>("Obrotro.FeedGuid", value);
        }

        public static string GetFeedGuid(this Resource resource)
        {
            return resource.GetAttributeValue<String>("Obrotro.FeedGuid", null);
        }
        
        /// <summary>
        /// PropertyValues is stored as one value under one key, so setting it replaces all
        /// properties at once.
        /// </summary>
        public static PropertyValues GetProperties(this Resource resource)
        {
            return resource.GetAttributeValue<PropertyValues>("Obrotro.Properties", null);
        }

        public static void SetProperties(this Resource resource, PropertyValues value)
        {
            resource.SetAttributeValue<PropertyValues>("Obrotro.Properties", value);
        }
    }
}
