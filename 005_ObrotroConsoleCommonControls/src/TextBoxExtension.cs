/*
 * Exposes whether a PasswordBox is empty as an attached HasPassword flag that styles can trigger
 * on. Setting IsMonitoring to true on a PasswordBox subscribes one shared static handler to
 * PasswordChanged, which writes HasPassword on each edit. Setting IsMonitoring back to false
 * unsubscribes that same handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    public static class TextBoxExtension
    {
        public static readonly DependencyProperty IsMonitoringProperty =
            DependencyProperty.RegisterAttached("IsMonitoring", typeof (bool), typeof (TextBoxExtension),
                                                new UIPropertyMetadata(false, OnIsMonitoringChanged));

        public static readonly DependencyProperty HasPasswordProperty =
            DependencyProperty.RegisterAttached("HasPassword", typeof (bool), typeof (TextBoxExtension),
                                                new UIPropertyMetadata(false));

        public static bool GetIsMonitoring(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsMonitoringProperty);
        }

        public static void SetIsMonitoring(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMonitoringProperty, value);
        }

        public static bool GetHasPassword(DependencyObject obj)
        {
            return (bool) obj.GetValue(HasPasswordProperty);
        }

        public static void SetHasPassword(DependencyObject obj, bool value)
        {
            obj.SetValue(HasPasswordProperty, value);
        }

        private static void OnIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pwdBox = d as PasswordBox;

            if (pwdBox == null)
            {
                return;
            }

            // The callback runs only when the value really changes, so setting true twice does not
            // subscribe twice; other element types are ignored above.
            if ((bool) e.NewValue)
            {
                pwdBox.PasswordChanged += PasswordChanged;
            }
            else
            {
                pwdBox.PasswordChanged -= PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var pwdBox = sender as PasswordBox;

            if (pwdBox == null)
            {
                return;
            }

            // HasPassword is updated only on a change, so a password already present when
            // monitoring starts leaves it false until the next edit. The length comes from
            // SecurePassword, so one typed character makes it true.
            SetHasPassword(pwdBox, pwdBox.SecurePassword.Length > 0);
        }
    }
}
