/*
 * Fills a summary at construction with a fixed sample title, description, name, URL, groups and
 * bullet items, and exposes the bullet items of one shared instance through a static property.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels.Designer
{
	[System.ComponentModel.Localizable(false)]
	public class Summary : SummaryViewModelBase
	{
		public Summary()
		{
			Title = "This is the Summary Title";
			Description = "This is the description.";
			FriendlyName = "friendly name";
			Url = "this.is.the.url";

			// Runs once, for index 1 only; the SummaryGroup constructor supplies five key/value
			// items, and the initializer overwrites its default title with "Summary Item 1".
			for (int index = 1; index < 2; ++index)
			{
				SummaryGroups.Add(new SummaryGroup {Title = string.Format("Summary Item {0}", index)});
			}

			var longTitlegroup = new SummaryGroup {Title = "This one has a longer title"};
			// This item is added after the five from the SummaryGroup constructor, so this group
			// holds six.
			longTitlegroup.ReviewItems.Add(
			    new ReviewItem {Key = "A longer key", Value = "A longer value as well"});
			SummaryGroups.Add(longTitlegroup);

            // The bullet items cover each mix of description and second constructor argument
            // (neither, one, or both), plus bullet text, description and URL values too long for
            // one line.
            BulletItems.Add(
                new Model.BulletItemViewModel(
                    "Bullet point text",
                    "http://some.fake.url",
                    null)
                    { Description = "Bullet point description." });

            BulletItems.Add(
                new Model.BulletItemViewModel(
                    "Bullet point only - no description or url."));

            BulletItems.Add(
                new Model.BulletItemViewModel(
                    "Bullet point with description but no Url.")
                { Description = "This is the description" });

            BulletItems.Add(new Presentation.Model.BulletItemViewModel(
                    "Bullet point with description but a Url.",
                    "http://another.fake.url",
                    null));

            BulletItems.Add(new Presentation.Model.BulletItemViewModel(
                    "Bullet point with no description and event as taget",
                    "Text for Event",
                    null));

            BulletItems.Add(new Presentation.Model.BulletItemViewModel(
                    "Bullet point with description and event as taget",
                    "Text for Event",
                    null)
                { Description = "The target is event" });

            BulletItems.Add(new Presentation.Model.BulletItemViewModel(
                    "Bullet item with long bullet text that should display nicely if the control isn't as wide as the text."));

            BulletItems.Add(new Presentation.Model.BulletItemViewModel(
                "Long Description")
                {
                    Description = "Bullet item with long description text that should display nicely if the control isn't as wide as the text."
                });

            BulletItems.Add(new Presentation.Model.BulletItemViewModel(
                "Long Url",
                "http://another.fakeurlthatisverylongandshouldwordwrapatsomepointifitistoowidetodisplayononeline",
                null));
		}

		/// <summary>
		/// Does nothing when the page is shown, because all sample content is set in the
		/// constructor.
		/// </summary>
		public override void OnShow()
		{
            // nothing to do here 
		}

		/// <summary>
		/// Created once when the type is first used; the static property below returns this
		/// instance's live collection, not a copy.
		/// </summary>
		private static readonly Summary Instance = new Summary();
		public static System.Collections.ObjectModel.ObservableCollection<Model.BulletItemViewModel> InstanceBulletItems
		{
			get { return Instance.BulletItems; }
		}
	}
}
