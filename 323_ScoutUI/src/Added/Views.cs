// The main window and the result pages in their plainest working form: a text and, where the
// page leads back, a Back button that puts the back page into the parent grid.
using System.Windows;
using System.Windows.Controls;
using ScoutUtil.Utils;
using ScoutUtil.Utils.HealthCheck;

namespace ScoutUI
{
    public class MainWindow : Window
    {
        public readonly TextBlock mainBannerTitle = new TextBlock { Text = HealthCheckBrandingUtil.MainBannerTitle, Margin = new Thickness(10) };
        public readonly Button SettingsButton = new Button { Content = "Settings", Margin = new Thickness(10) };

        public MainWindow()
        {
            var banner = new DockPanel();
            DockPanel.SetDock(SettingsButton, Dock.Right);
            banner.Children.Add(SettingsButton);
            banner.Children.Add(mainBannerTitle);
            var page = new Grid();
            if (GlobalContext.HomePage != null)
            {
                page.Children.Add(GlobalContext.HomePage);
            }
            var root = new DockPanel();
            DockPanel.SetDock(banner, Dock.Top);
            root.Children.Add(banner);
            root.Children.Add(page);
            Content = root;
            Title = mainBannerTitle.Text;
        }
    }

    /// <summary>
    /// A page showing a message, with a Back button when it has a page to go back to.
    /// </summary>
    public class MessagePage : UserControl, IBack
    {
        public UserControl BackPage { get; }

        public MessagePage(string message, UserControl backPage = null)
        {
            BackPage = backPage;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            if (backPage != null)
            {
                var back = new Button { Content = "Back", HorizontalAlignment = HorizontalAlignment.Right };
                back.Click += (s, e) =>
                {
                    var grid = (Grid)Parent;
                    grid.Children.Clear();
                    grid.Children.Add(BackPage);
                };
                panel.Children.Add(back);
            }
            Content = panel;
        }
    }

    public class SaveDone : MessagePage
    {
        public SaveDone(string saveBundlePath) : base(saveBundlePath) { }
    }

    public class UploadDone : MessagePage
    {
        public UploadDone(string uploadId) : base(ScoutUtil.Properties.Resources.UploadSuccessful + " " + uploadId) { }
    }

    public class UploadError : MessagePage
    {
        public UploadError(UserControl backPage) : base(ScoutUtil.Properties.Resources.StatusUploadError, backPage) { }
    }

    public class CollectionComplete : MessagePage
    {
        public CollectionComplete(UserControl backPage) : base(ScoutUtil.Properties.Resources.StatusCollectionComplete, backPage) { }
    }

    public class DataMaskingError : MessagePage
    {
        public DataMaskingError(UserControl backPage, string error) : base(error, backPage) { }
    }

    public class ProgressSpinner : ProgressBar
    {
        public ProgressSpinner()
        {
            IsIndeterminate = true;
        }
    }
}

namespace ScoutUI.DataMaskingControls
{
    public class DataMaskingProgressing : ProgressBar
    {
    }
}
