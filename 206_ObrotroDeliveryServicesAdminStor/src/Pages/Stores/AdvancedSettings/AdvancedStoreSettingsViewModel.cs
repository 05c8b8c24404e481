/*
 * Backs the advanced store settings wizard page. SetStore records which IIS site's store is being
 * edited, and SetStoreModel loads a store model into a new AdvancedStoreSettings object for the
 * property grid. SaveChanges reloads the store object through IStoresBL, copies every setting onto
 * its service, gateways, launch, enumeration and farms sections, and saves it, so SetStore must
 * run before SaveChanges. The page always reports itself valid, and the grid's change handler only
 * marks it dirty.
 */
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
	public class AdvancedStoreSettingsViewModel : WizardPageViewModelBase
	{
		public AdvancedStoreSettingsViewModel()
		{
			// The business layer is taken from the IoC container at construction, so IStoresBL
			// must be registered before this view model is created.
			StoresBL = IoC.Resolve<IStoresBL>();
		}

		public override string DisplayName
		{
			get { return Properties.Resources.AdvancedSettings_PageName; }
		}

		public override string TitleText
		{
			get { return Properties.Resources.AdvancedSettings_TitleText; }
		}
		public override string DescriptionText
		{
			get { return Properties.Resources.AdvancedSettings_PageDescription; }
		}

		public override void OnShow()
		{
			Logger.TraceInfo( "AdvancedStoreSettingsViewModel.OnShow" );
		}

		/// <summary>
		/// No check is made on the values, so any input in the grid counts as valid.
		/// </summary>
		public override void UpdateIsValidFlags()
		{
			IsValid = true;
		}

		/// <summary>
		/// Reads a fresh store object rather than reusing the one given to SetStoreModel, then
		/// overwrites only the fields this page shows before saving.
		/// </summary>
		public override void SaveChanges()
		{
			var storeModel = StoresBL.GetStoreObject( StoreSummary.IISSiteDetails );
			UpdateSettings( storeModel );
			StoresBL.SaveStoreObject( storeModel );
		}

		private void UpdateSettings(StoreFront.Model.Store.StoreService model)
		{
			var launchConfiguration = model.Resources.Launch;
			var enumerationConfiguration = model.Resources.Enumeration;
			var farmConfiguration = model.FarmsConfiguration;

			model.Service.AllowSessionReconnect = AdvancedSettings.AllowSessionReconnect;
			model.Gateways.RequireTokenConsistency = AdvancedSettings.RequireTokenConsistency;

			launchConfiguration.AddressResolutionType = AdvancedSettings.AddressResolutionType;
			launchConfiguration.OverrideIcaClientName = AdvancedSettings.OverrideIcaClientName;
			launchConfiguration.AllowFontSmoothing = AdvancedSettings.AllowFontSmoothing;
			launchConfiguration.ShowDesktopViewer = AdvancedSettings.ShowDesktopViewer;
			launchConfiguration.AllowSpecialFolderRedirection = AdvancedSettings.AllowSpecialFolderRedirection;

			enumerationConfiguration.EnhancedEnumeration = AdvancedSettings.EnableEnhancedEnumeration;
			enumerationConfiguration.MaximumConcurrentEnumerations = (int)AdvancedSettings.MaxConcurrentEnumerations;
			enumerationConfiguration.MinimumFarmsRequiredForConcurrentEnumeration = (int)AdvancedSettings.MinFarmsForConcurrentEnumeration;
			// A null list stays null. Otherwise the entries are joined with semicolons:
			// ["Obrotro.MPS.Application", "Obrotro.MPS.Desktop"] becomes
			// "Obrotro.MPS.Application;Obrotro.MPS.Desktop", and an empty list becomes an empty
			// string.
			enumerationConfiguration.FilterByTypesInclude = AdvancedSettings.FilterTypes == null ? null : string.Join( ";", AdvancedSettings.FilterTypes.ToArray() );
			enumerationConfiguration.FilterByKeywordsInclude = AdvancedSettings.FilterKeywordsInclude;
			enumerationConfiguration.FilterByKeywordsExclude = AdvancedSettings.FilterKeywordsExclude;
			enumerationConfiguration.TreatDesktopsAsApps = AdvancedSettings.TreatDesktopsAsApps;

			farmConfiguration.PooledSockets = AdvancedSettings.PooledSockets;
			farmConfiguration.ServerCommunicationAttempts = (int) AdvancedSettings.ServerCommunicationAttempts;
			// The grid holds whole seconds, so 30 becomes a TimeSpan of 30 seconds.
			farmConfiguration.CommunicationTimeout = System.TimeSpan.FromSeconds(AdvancedSettings.CommunicationTimeout);
			farmConfiguration.ConnectionTimeout = System.TimeSpan.FromSeconds(AdvancedSettings.ConnectionTimeout);
			farmConfiguration.BackgroundHealthCheckPollingPeriod = AdvancedSettings.BackgroundHealthCheckPollingPeriod;
		}

		private IStoresBL StoresBL { get; set; }

		private StoreSiteSummary StoreSummary { get; set; }

		/// <summary>
		/// When a Dispatcher is set, the store is recorded on that dispatcher's thread through a
		/// synchronous Invoke, so the call returns only after StoreSummary is set.
		/// </summary>
		public void SetStore(StoreSiteSummary storeSummary)
		{
			if (Dispatcher != null)
			{
				System.Action action = () =>
				SetStoreImpl( storeSummary );
				Dispatcher.Invoke( action );
			}
			else
			{
				SetStoreImpl( storeSummary );
			}
		}

        public bool IsAccountPublished { get; set; }

		private void SetStoreImpl(StoreSiteSummary storeSummary)
		{
			StoreSummary = storeSummary;
			// Debug.Assert is compiled only into debug builds, so release builds accept a null
			// summary here.
			Debug.Assert( StoreSummary != null, "StoreSummary must be set before this method is called." );
		}

		/// <summary>
		/// Replaces AdvancedSettings with a new object built from the store model, mirroring
		/// UpdateSettings field for field.
		/// </summary>
		public void SetStoreModel(StoreFront.Model.Store.StoreService storeModel)
		{
			var launchConfiguration = storeModel.Resources.Launch;
			var enumerationConfiguration = storeModel.Resources.Enumeration;
			var farmConfiguration = storeModel.FarmsConfiguration;

			AdvancedSettings = new AdvancedStoreSettings
			{

				AllowSessionReconnect = storeModel.Service.AllowSessionReconnect,
				RequireTokenConsistency = storeModel.Gateways.RequireTokenConsistency,

				AddressResolutionType = launchConfiguration.AddressResolutionType,
				OverrideIcaClientName = launchConfiguration.OverrideIcaClientName,
				AllowFontSmoothing = launchConfiguration.AllowFontSmoothing,
				ShowDesktopViewer = launchConfiguration.ShowDesktopViewer,
				AllowSpecialFolderRedirection = launchConfiguration.AllowSpecialFolderRedirection,

				EnableEnhancedEnumeration = enumerationConfiguration.EnhancedEnumeration,

				MaxConcurrentEnumerations = (uint)enumerationConfiguration.MaximumConcurrentEnumerations,
				MinFarmsForConcurrentEnumeration = (uint)enumerationConfiguration.MinimumFarmsRequiredForConcurrentEnumeration,
				FilterTypes = enumerationConfiguration.FilterByTypesInclude == null ? null : enumerationConfiguration.FilterByTypesInclude.Split( ';' ).ToList(),
				FilterKeywordsInclude = (enumerationConfiguration.FilterByKeywordsInclude),
				FilterKeywordsExclude = (enumerationConfiguration.FilterByKeywordsExclude),
				TreatDesktopsAsApps = (enumerationConfiguration.TreatDesktopsAsApps),

				PooledSockets = farmConfiguration.PooledSockets,
                ServerCommunicationAttempts = (uint)farmConfiguration.ServerCommunicationAttempts,
				CommunicationTimeout = (uint)farmConfiguration.CommunicationTimeout.TotalSeconds,
				ConnectionTimeout = (uint)farmConfiguration.ConnectionTimeout.TotalSeconds,
				BackgroundHealthCheckPollingPeriod = farmConfiguration.BackgroundHealthCheckPollingPeriod
			};
		}

		public AdvancedStoreSettings AdvancedSettings { get; set; }
	}
}
