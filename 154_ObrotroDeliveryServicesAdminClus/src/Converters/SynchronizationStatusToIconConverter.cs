/*
 * A WPF value converter that turns a SynchronizationStatus into a status icon: Completed gives Ok,
 * InProgress gives Warning, and NotStarted and ErrorOccurred give Error. Any other value, or one
 * that cannot be unboxed as the status (including null), yields null, so the binding shows no
 * icon.
 */
using System;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Converters
{
    public class SynchronizationStatusToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var status = (SynchronizationStatus)value;

                switch (status)
                {
                    case SynchronizationStatus.Completed:
                        return Icon.Ok;
                    case SynchronizationStatus.InProgress:
                        return Icon.Warning;
                    case SynchronizationStatus.NotStarted:
                    case SynchronizationStatus.ErrorOccurred:
                        return Icon.Error;
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only one-way binding is supported, and converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
