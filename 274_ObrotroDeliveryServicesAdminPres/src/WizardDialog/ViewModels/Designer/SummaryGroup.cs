/*
 * A sample group titled "Summary Group" that holds five key/value review items.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels.Designer
{
	[System.ComponentModel.Localizable(false)]
	class SummaryGroup : SummaryGroupViewModel
	{
		public SummaryGroup()
		{
			Title = "Summary Group";
			// The index runs from 1 to 5, giving "Key 1"/"Value 1" through "Key 5"/"Value 5".
			for (int index = 1; index < 6; ++index)
			{
				ReviewItems.Add(new ReviewItem { Key = string.Format("Key {0}", index), Value = string.Format("Value {0}", index) });
			}
		}
	}
}
