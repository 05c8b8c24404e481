namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The panel a details tab shows its content in; the tab's view model is its DataContext.
    /// </summary>
    public class DetailPanelControl : Control
    {
        static DetailPanelControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DetailPanelControl), new FrameworkPropertyMetadata(typeof(DetailPanelControl)));
        }
    }
}
