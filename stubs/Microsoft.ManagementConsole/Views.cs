// Stand-in for the MMC snap-in API's result views (no registry serves it): a form view hosts a
// WinForms control of the given type; the console that shows it is not rebuilt.
using System;

namespace Microsoft.ManagementConsole
{
    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }

        public Type ViewType { get; set; }
    }

    public class FormViewDescription : ViewDescription
    {
        public Type ControlType { get; set; }
    }

    /// <summary>The control of a form view; the console hands it its view once it has created both.</summary>
    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    public class FormView : View
    {
        public NamespaceSnapInBase SnapIn { get; internal set; }
    }
}
