// The server setup's view-model base (Obrotro.DeliveryServices.Install.ServerSetup.Core), not in this
// repository, written from its callers: named values with change notification, bound to the
// dispatcher of the thread that creates the model, and an active state for the item being worked on.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public partial class DataModel : DispatcherObject, INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True while the engine works on this item.</summary>
        public bool IsActive
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        /// <summary>Returns the named value, or the type's default when it was never set.</summary>
        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            object value;
            return values.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        /// <summary>Stores the value under the calling property's name; see Set(string, T).</summary>
        protected bool Set<T>(T value, [CallerMemberName] object propertyName = null)
        {
            return Set((string)propertyName, value);
        }

        /// <summary>
        /// Stores the named value and raises PropertyChanged; false when the value is unchanged (a value
        /// never set counts as the type's default).
        /// </summary>
        protected bool Set<T>(string propertyName, T value)
        {
            if (EqualityComparer<T>.Default.Equals(Get<T>(propertyName), value))
            {
                return false;
            }

            values[propertyName] = value;
            SendPropertyChanged(propertyName);
            return true;
        }

        protected void SendPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void Activate()
        {
            IsActive = true;
            OnActivated();
        }

        protected void Deactivate()
        {
            IsActive = false;
        }

        protected virtual void OnActivated()
        {
        }
    }
}
