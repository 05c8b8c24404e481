namespace com.obrotro.wing.core {

	/// <summary>
	/// Names of resource attributes; their values must stay stable because they are used as keys
	/// across providers.
	/// </summary>
	public static class AttributeName {

		public const string PRODUCT = "Obrotro.Product";

		public const string RESTRICT_POPS = "Obrotro.RestrictPoPs";

		public const string FEED_GUID = "Obrotro.FeedGuid";

		public const string ID = "Obrotro.Id";

		// The two folks below won't be hidden away in the core
		// when we remove the source types from the slimlined .war
		public const string AGGREGATION_ID = "Obrotro.AggregationId";

		public const string DISPLAY_PATH = "Obrotro.DisplayPath";

		public const string DISPLAY_NAME = "Obrotro.DisplayName";

		public const string DISPLAY_ICON = "Obrotro.DisplayIcon";

		public const string MULTI_IMAGE_ICON = "Obrotro.MultiImageIcon";

		public const string MULTI_IMAGE_COLLECTION = "Obrotro.MultiImageCollection";

		public const string MULTI_IMAGE_ICON_INFO = "Obrotro.MultiImageIconInfo";

		public const string FULL_ICON_HASH = "Obrotro.FullIconHash";

		public const string FULL_ICON_DATA = "Obrotro.FullIconData";

		public const string IMAGE_URL = "Obrotro.ImageUrl";

		public const string DESCRIPTION = "Obrotro.Description";

		public const string NAME_OF_SOURCE = "Obrotro.NameOfSource";

		/// <summary>
		/// TYPE_OF_SOURCE and AGGREGATION_GROUP are now only kept in the Context.
		/// </summary>
		public const string TYPE_OF_SOURCE = "Obrotro.TypeOfSource"; // now only in Context

		public const string AGGREGATION_GROUP = "Obrotro.AggregationGroup"; // now only in Context

		/// <summary>
		/// Decides whether an existing desktop window keeps its active session.
		/// </summary>
		public const string ACTIVE_SESSION_BEHAVIOUR = "Obrotro.PreserveActiveSession";  // indicates whether to preserve the active session of an existing desktop window

		public const string ID_AT_SOURCE = "Obrotro.IdAtSource";

		public const string ACCESS_URL = "Obrotro.AccessURL";

		public const string ENABLED = "Obrotro.Enabled";

		/// <summary>
		/// No longer read; the resource reports its own type instead.
		/// </summary>
		public const string RESOURCE_TYPE = "Obrotro.ResourceType"; // no longer used - see overridden resource.getResourceType

		public const string KEYWORDS = "Obrotro.Keywords";

		/// <summary>
		/// Holds the first description unchanged so it survives later rewrites of DESCRIPTION.
		/// </summary>
		public const string ORIGINALDESCRIPTION = "Obrotro.OriginalDesc"; // used by the MPS - value does not change and is written to in order to preserve the value

		public const string PROPERTIES = "Obrotro.Properties";

		public const string AUTO_PROVISIONED = "Obrotro.IsAutoProvisioned";

		public const string MANDATORY = "Obrotro.IsMandatory";

		public const string TREAT_AS_APP = "Obrotro.TreatAsApp";
	}
}
