/*
 * Plain settings object that is shown in a property grid for a store's advanced options. The view
 * model fills it from the store model when loading and copies each value back when saving. The
 * LocalizedDisplayName and LocalizedDescription attributes give each property a caption and help
 * text, looked up by key in the project resources. Editor attributes choose custom grid editors
 * for the filter properties. Counts and timeouts are held as uint here and converted to int or
 * TimeSpan on the store side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Attributes;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
	/// <summary>
	/// The caption for the whole group comes from the AdvancedSettings_HeaderName resource rather
	/// than from the class name.
	/// </summary>
	[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_HeaderName" )]
	public class AdvancedStoreSettings
	{
		/// <summary>
		/// Saved to the store's service section, while the launch flags below go to the launch
		/// configuration.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_AllowSessionReconnectName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_AllowSessionReconnectDescription")]
		public bool AllowSessionReconnect { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_AddressResolutionTypeName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_AddressResolutionTypeDescription")]
		public Obrotro.StoreFront.Model.Store.AddressResolutionType AddressResolutionType { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_OverrideIcaClientNameName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_OverrideIcaClientNameDescription")]
		public bool OverrideIcaClientName { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_AllowFontSmoothingName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_AllowFontSmoothingDescription")]
		public bool AllowFontSmoothing { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_ShowDesktopViewerName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_ShowDesktopViewerDescription")]
		public bool ShowDesktopViewer { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_AllowSpecialFolderRedirectionName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_AllowSpecialFolderRedirectionDescription")]
		public bool AllowSpecialFolderRedirection { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_EnableEnhancedEnumerationName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_EnableEnhancedEnumerationDescription")]
		public bool EnableEnhancedEnumeration { get; set; }

		/// <summary>
		/// The store model keeps this as an int, so SetStoreModel and UpdateSettings cast between
		/// uint and int.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_MaxConcurrentEnumerationsName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_MaxConcurrentEnumerationsDescription")]
		public uint MaxConcurrentEnumerations { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_MinFarmsForConcurrentEnumerationName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_MinFarmsForConcurrentEnumerationDescription")]
		public uint MinFarmsForConcurrentEnumeration { get; set; }

		/// <summary>
		/// Saved to the gateways section of the store model, not to the launch or enumeration
		/// sections.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_RequireTokenConsistencyName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_RequireTokenConsistencyDescription")]
		public bool RequireTokenConsistency { get; set; }

		/// <summary>
		/// Saved to the farms configuration, together with the attempts and timeout values that
		/// follow.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_PooledSocketsName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_PooledSocketsDescription")]
		public bool PooledSockets { get; set; }

        [LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_ServerCommunicationAttemptsName")]
        [LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_ServerCommunicationAttemptsDescription")]
        public uint ServerCommunicationAttempts { get; set; }

		/// <summary>
		/// Held in whole seconds. Saving turns 30 into a TimeSpan of 30 seconds, and loading
		/// truncates, so a stored 2.7 seconds shows as 2.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_CommunicationTimeoutName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_CommunicationTimeoutDescription")]
		public uint CommunicationTimeout { get;  set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_ConnectionTimeoutName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_ConnectionTimeoutDescription")]
		public uint ConnectionTimeout { get; set; }

		/// <summary>
		/// Unlike the two timeouts above, this is kept as a TimeSpan and passed through unchanged.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_BackgroundHealthCheckPollingPeriodName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_BackgroundHealthCheckPollingPeriodDescription")]
		public TimeSpan BackgroundHealthCheckPollingPeriod { get; set; }

		/// <summary>
		/// Held as a list so the custom editor can work with separate type names. On save the
		/// entries are joined with semicolons, and a null list stays null.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_FilterTypesName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_FilterTypesDescription")]
		[Editor(typeof(FilterTypesPropertyGridEditor), typeof(FilterTypesPropertyGridEditor))]
		public List<string> FilterTypes { get; set; }

		/// <summary>
		/// The same keyword editor serves this property and the exclude one. The string is copied
		/// to the enumeration configuration as it is.
		/// </summary>
		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_FilterKeywordsIncludeName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_FilterKeywordsIncludeDescription")]
		[Editor(typeof(FilterKeywordsPropertyGridEditor), typeof(FilterKeywordsPropertyGridEditor))]
		public string FilterKeywordsInclude { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_FilterKeywordsExcludeName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_FilterKeywordsExcludeDescription")]
		[Editor(typeof(FilterKeywordsPropertyGridEditor), typeof(FilterKeywordsPropertyGridEditor))]
		public string FilterKeywordsExclude { get; set; }

		[LocalizedDisplayName(typeof(Properties.Resources), "AdvancedSettings_TreatDesktopsAsAppsName")]
		[LocalizedDescription(typeof(Properties.Resources), "AdvancedSettings_TreatDesktopsAsAppsDescription")]
		public bool TreatDesktopsAsApps { get; set; }
	}
}
