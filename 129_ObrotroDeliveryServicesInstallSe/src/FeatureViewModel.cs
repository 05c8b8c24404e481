/*
 * Wraps a feature for the installer UI and keeps MissingPrerequisites in step with the install
 * state of the prerequisites the feature requires. For each required package that is a
 * prerequisite, it registers two callbacks. When the package is not installed, a new
 * PrerequisiteViewModel is added. When the package becomes installed, every view model whose Item
 * is that package is removed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
	public class FeatureViewModel : InstallableItemViewModel
	{
        private IInstallModel _model;

		public FeatureViewModel(IFeature feature, IInstallModel model)
			: base(feature)
		{
            this._model = model;

			AddPrerequisites(feature, model);
		}

		private void AddPrerequisites(IFeature feature, IInstallModel model)
		{
			// initialize the collection to avoid extra events
			this.MissingPrerequisites = new ObservableCollection<PrerequisiteViewModel>();

			WatchPrerequisites(feature);
		}

		private void WatchPrerequisites(IFeature feature)
		{
			foreach (IPrerequisite p in
				((IPackage)feature).Requires.Where(p => p is IPrerequisite))
			{
				p.WhenNotInstalled(
					package =>
						this.MissingPrerequisites.Add(new PrerequisiteViewModel((IPrerequisite)package, this._model)));
				p.WhenInstalled(
					old => this.MissingPrerequisites.RemoveWhere(
						vm => (vm.Item == old)));
			}
		}

		public ObservableCollection<PrerequisiteViewModel> MissingPrerequisites { get; private set; }
	}
}
