/*
 * View model for one bullet line: its text, an optional description and an optional command for
 * following a link, with change notification for binding. Items have an Id, and the
 * IOrderedListItem members InsertRelativeToId and InsertBefore are stored as given. The static
 * NavigateToUrl starts a process for a target and logs, rather than rethrows, any failure.
 */
using System;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using System.ComponentModel;
using System.Diagnostics;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    public class BulletItemViewModel : INotifyPropertyChanged, IOrderedListItem
    {
        private string text;
        private string description;
        private ICommand navigateToUrlCommand;

        /// <summary>
        /// Shared by all instances to number generated ids.
        /// </summary>
        private static int counter;

        public BulletItemViewModel(string bulletText) : this(bulletText, null)
        {}

        public BulletItemViewModel(string bulletText, ICommand urlCommand) : this(string.Empty, bulletText, urlCommand) { }

        public BulletItemViewModel(string id, string bulletText, ICommand urlCommand)
        {
            // A null or empty id gets a generated one, for example "BulletItem1" for the first,
            // then "BulletItem2".
            Id = string.IsNullOrEmpty(id) ? GenerateDefaultId() : id;
            Text = bulletText;
            NavigateToUrlCommand = urlCommand;
            Description = string.Empty;
        }

        public string Text
        {
            get
            {
                return text;
            }

            private set
            {
                if (text != value)
                {
                    text = value;
                    InvokePropertyChanged("Text");
                }
            }
        }
        
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                if (description != value)
                {
                    description = value;
                    InvokePropertyChanged("Description");
                    // HasDescription is derived from Description, so both notifications are raised
                    // together.
                    InvokePropertyChanged("HasDescription");
                }
            }
        }

        public bool HasDescription
        {
            get { return !string.IsNullOrEmpty(Description); }
        }

        public ICommand NavigateToUrlCommand
        {
            get
            {
                return navigateToUrlCommand;
            }
            private set
            {
                if (navigateToUrlCommand != value)
                {
                    navigateToUrlCommand = value;
                    InvokePropertyChanged("NavigateToUrlCommand");
                    InvokePropertyChanged("HasUrl");
                }
            }
        }

        /// <summary>
        /// Hands the target to Process.Start; any exception is logged with the target and
        /// swallowed, so callers see no failure.
        /// </summary>
        public static void NavigateToUrl(string urlTarget)
        {
            Logger.TraceInfo("NavigateToUrl: Target is : '{0}'", urlTarget);

            try
            {
                var procInfo = new ProcessStartInfo(urlTarget);
                Process.Start(procInfo);
            }
            catch (Exception e)
            {
                Logger.LogException(e, string.Format(Resources.BulletItem_Error_NavigatingToUrl, urlTarget));
            }
        }
        
        public string Id
        {
            get; 
            private set;
        }

        public string InsertRelativeToId { get; set; }
        public bool InsertBefore { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void InvokePropertyChanged([System.ComponentModel.Localizable(false)]string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            var propChangedHanlder = PropertyChanged;
            if (propChangedHanlder != null)
            {
                propChangedHanlder(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [Localizable(false)]
        private static string GenerateDefaultId()
        {
            counter++;
            return string.Format("BulletItem{0}", counter);
        }

        /// <summary>
        /// The command's runtime type is included only when a command is set.
        /// </summary>
        [Localizable(false)]
        public override string ToString()
        {
            if (NavigateToUrlCommand != null)
            {
                return string.Format("{0}: Description='{1}', CommandType='{2}'", Text, Description, NavigateToUrlCommand.GetType());
            }
            return string.Format("{0}: Description='{1}'", Text, Description);
        }
    }
}
