/*
 * Builds fixed sample review groups at construction and exposes them through a static property, so
 * they can be reached without creating an instance.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels.Designer
{
	[System.ComponentModel.Localizable(false)]
	class ReviewSettings : ReviewSettingsViewModelBase
	{
		public ReviewSettings()
		{
			// Runs once, for index 1 only; each SummaryGroup already holds five items from its own
			// constructor, so the long-title group below ends with six.
			for (int index = 1; index < 2; ++index)
			{
				SummaryGroups.Add(new SummaryGroup { Title = string.Format("Summary Group {0}", index) });
			}

			var longTitlegroup = new SummaryGroup { Title = "This one has a longer title" };
			longTitlegroup.ReviewItems.Add(
				new ReviewItem { Key = "A longer key", Value = "A longer value as well" });
			SummaryGroups.Add(longTitlegroup);
		}

		private static readonly ReviewSettings Instance = new ReviewSettings();
		public static System.Collections.ObjectModel.ObservableCollection<SummaryGroupViewModel> InstanceSummaryGroups
		{
			get { return Instance.SummaryGroups; }
		}
	}
}
