/*
 * Defines a context-menu entry as a display header paired with the RelayCommand to run for it.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu
{
    public interface IMenuItem
    {
        #region Public Properties

        string Header
        {
            get;
        }

        RelayCommand Command
        {
            get;
        }

        #endregion Public Properties
    }
}
