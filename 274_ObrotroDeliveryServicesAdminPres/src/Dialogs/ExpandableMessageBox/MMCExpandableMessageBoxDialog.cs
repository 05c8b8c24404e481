/*
 * An MMC OK/Cancel dialog typed to ExpandableMessageBoxViewModel, adding nothing of its own.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    public class MMCExpandableMessageBoxDialog : MMCOkCancelDialog<ExpandableMessageBoxViewModel>
    {
    }
}
