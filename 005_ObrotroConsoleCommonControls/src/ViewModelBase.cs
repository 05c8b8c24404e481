/*
 * Base class for view models that raises PropertyChanged both for names passed in explicitly and
 * for each change its PropertyBag reports. IsSelected and IsEnabled live in the bag and IsChecked
 * in a field, and each setter calls a virtual hook that fires a matching event after the change.
 * RunBackgroundTask runs work on a BackgroundWorker and completes on the starting thread's
 * synchronization context. RegisterOnPropertyChangedHandler and LinkDependentProperty tie actions
 * or dependent notifications to property changes through a listener made on first use. Dispose
 * only sets a flag that CheckDisposed tests.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Obrotro.Console.Common;
using Obrotro.Console.CommonControls.Commands;
using Obrotro.Console.CommonControls.PropertyChangedSupport;

namespace Obrotro.Console.CommonControls
{
    public class ViewModelBase : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by Dispose and read only by CheckDisposed; no other member refuses to work after
        /// disposal.
        /// </summary>
        private    bool _disposed;
        /// <summary>
        /// Stays null until the first RegisterOnPropertyChangedHandler call creates it.
        /// </summary>
        private    PropertyChangedListener _propertyChangedListener;
        private readonly PropertyBag _propertyBag;
        /// <summary>
        /// The dispatcher of the constructing thread. Dispatcher.FromThread returns null when that
        /// thread has none, so a view model built on a worker thread gets a null Dispatcher.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Kept outside the bag and nullable so a three-state check box can hold null; it starts at
        /// false.
        /// </summary>
        private bool? _isChecked = false;

        protected ViewModelBase()
        {
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            _propertyBag = new PropertyBag();
            // Subscribing before the first write means every bag change, including the IsEnabled
            // default below, goes through PropertyBagPropertyChanged.
            _propertyBag.PropertyChanged += PropertyBagPropertyChanged;
            // Written to the bag directly, so OnIsEnabledChanged and the IsEnabledChanged event do
            // not fire for this starting value of true.
            PropertyBag.Set(() => IsEnabled, true);
        }

        /// <summary>
        /// Override to veto a selection change: returning false leaves IsSelected as it was and
        /// raises nothing.
        /// </summary>
        protected virtual bool OnBeforeIsSelectedChanged(bool newValue)
        {
            return true;
        }

        public bool IsSelected
        {
            [DebuggerStepThrough]
            get
            {
                return PropertyBag.GetAuto<bool>();
            }
            set
            {
                // An equal value returns before the veto is asked, and the veto runs before the
                // value is stored. The hook runs only after storing, so handlers read the new
                // value.
                if (IsSelected == value)
                {
                    return;
                }

                if (!OnBeforeIsSelectedChanged(value))
                {
                    return;
                }

                PropertyBag.SetAuto(value);

                OnIsSelectedChanged();
            }
        }
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            // Setting through the property raises PropertyChanged and IsCheckedChanged via
            // SetIsChecked, then IsCheckedChangedViaProperty. A subclass calling SetIsChecked
            // directly skips that last event, so listeners can tell the two paths apart. Two nulls
            // count as equal.
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                SetIsChecked(value);

                OnIsCheckedChangedViaProperty();
            }
        }

        public bool IsEnabled
        {
            [DebuggerStepThrough]
            get
            {
                return PropertyBag.GetAuto<bool>();
            }
            set
            {
                // Unlike IsSelected, this setter has no equality test of its own: the hook fires
                // only when SetAuto returns true.
                if (PropertyBag.SetAuto(value))
                {
                    OnIsEnabledChanged();
                }
            }
        }

        /// <summary>
        /// There is no comparison with the old value, so calling this with the current value still
        /// raises PropertyChanged and IsCheckedChanged.
        /// </summary>
        protected void SetIsChecked(bool? value)
        {
            _isChecked = value;
            OnPropertyChanged(() => IsChecked);
            OnIsCheckedChanged();
        }

        protected Dispatcher Dispatcher 
        {
            get
            {
                return _dispatcher;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        public event EventHandler IsSelectedChanged;
        
        public event EventHandler Selected;
        public event EventHandler IsCheckedChangedViaProperty;
        public event EventHandler IsEnabledChanged;
        
        public event EventHandler IsCheckedChanged;

        /// <summary>
        /// The delegate arrives as a parameter, so the null test and the call see the same snapshot
        /// even if subscribers change in between.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "This is a helper class for calling events, it can't be an event")]
        protected void FireEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selected fires only when the new value is true, and before IsSelectedChanged; an
        /// override that skips the base call drops both events.
        /// </summary>
        protected virtual void OnIsSelectedChanged()
        {
            if (IsSelected)
            {
                OnSelected();
            }

            FireEvent(IsSelectedChanged);
        }

        protected virtual void OnSelected()
        {
            FireEvent(Selected);
        }
        protected virtual void OnIsCheckedChangedViaProperty()
        {
            FireEvent(IsCheckedChangedViaProperty);
        }

        protected virtual void OnIsCheckedChanged()
        {

            FireEvent(IsCheckedChanged);
        }

        protected virtual void OnIsEnabledChanged()
        {
            FireEvent(IsEnabledChanged);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An override that does not call the base leaves the flag unset, so CheckDisposed keeps
        /// passing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _disposed = true;
        }

        /// <summary>
        /// Nothing in this class calls this; once Dispose has run it throws ObjectDisposedException
        /// naming the runtime type.
        /// </summary>
        protected void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(string.Format(CultureInfo.CurrentCulture,  
                                                                "The {0} class has already been disposed",
                                                                GetType()));
            }
        }

        /// <summary>
        /// Only backgroundTask is required; the other three may be null. Completion runs on the
        /// starting thread's synchronization context, so when this is called from the UI thread the
        /// foreground, error and finally tasks run on that thread.
        /// </summary>
        protected void RunBackgroundTask(Action backgroundTask,
                                         Action foregroundTask,
                                         Action<Exception> errorHandler,
                                         Action foregroundFinallyTask)
        {
            if (backgroundTask == null)
            {
                throw new ArgumentNullException("backgroundTask");
            }
            
            var worker = new BackgroundWorker();
            // Because DoWork catches everything, the background exception is kept in this captured
            // variable, and the completion handler uses it to choose between errorHandler and a
            // rethrow.
            Exception backgroundException = null;

            worker.DoWork += (s, e) =>
                                 {
                                     try
                                     {
                                         backgroundTask();
                                     }
                                     catch (Exception ex)
                                     {
                                         backgroundException = ex;
                                     }
                                 };

            worker.RunWorkerCompleted += (s, e) =>
                                             {
                                                 try
                                                 {
                                                     // Example: backgroundTask throws an IOException and
                                                     // no errorHandler is given. The completion handler
                                                     // skips foregroundTask, runs foregroundFinallyTask,
                                                     // then throws a TargetInvocationException wrapping
                                                     // the IOException.
                                                     if (backgroundException != null)
                                                     {
                                                         if (errorHandler != null)
                                                         {
                                                             errorHandler(
                                                                 backgroundException);
                                                         }
                                                         else
                                                         {
                                                             throw new TargetInvocationException(
                                                                 backgroundException);
                                                         }
                                                     }
                                                     else if (foregroundTask != null)
                                                     {
                                                         // foregroundTask runs only when the background work
                                                         // succeeded. Its own exceptions go to errorHandler,
                                                         // or are rethrown unchanged when there is none.
                                                         try
                                                         {
                                                             foregroundTask();
                                                         }
                                                         catch (Exception ex)
                                                         {
                                                             if (errorHandler != null)
                                                             {
                                                                 errorHandler(ex);
                                                             }
                                                             else
                                                             {
                                                                 throw;
                                                             }
                                                         }
                                                     }
                                                 }
                                                 finally
                                                 {
                                                     // Runs on every path: success, a handled error or a
                                                     // rethrow. An exception thrown here replaces any
                                                     // exception already leaving.
                                                     if (foregroundFinallyTask != null)
                                                     {
                                                         foregroundFinallyTask();
                                                     }
                                                 }
                                             };

            worker.RunWorkerAsync();
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var propertyName = ReflectionUtilities.GetPropertyName(property);

            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Forwards each bag change under the name the bag reports, so bag-backed properties need
        /// no explicit OnPropertyChanged call.
        /// </summary>
        private void PropertyBagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }


        protected PropertyBag PropertyBag
        {
            get
            {
                return _propertyBag;
            }
        }

        protected void RegisterOnPropertyChangedHandler<T>(Expression<Func<T>> property, Action action)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            EnsurePropertyChangedListener();

            // Uses the qualified name, not the plain one from OnPropertyChanged;
            // LinkDependentProperty treats a dot in this form as a property of another class.
            var propertyName = ReflectionUtilities.GetQualifiedPropertyName(property);

            _propertyChangedListener.RegisterOnPropertyChanged(propertyName, action);
        }


        /// <summary>
        /// Adds a dependent property to the property system
        /// 
        /// This is useful for properties that are determined as a function of some combination of other properties
        /// Dependent properties of other classes are not supported because this class only listens
        /// to the property changed event on itself and other properties of the class
        /// </summary>
        /// <param name="sourceProperty">The property who changes will trigger a property changed event for target property</param>
        /// <param name="targetProperties">Dependent properties</param>
        protected void LinkDependentProperty<TSourceType, TTargetType>(Expression<Func<TSourceType>> sourceProperty,
                                                          params Expression<Func<TTargetType>>[] targetProperties)
        {
            if (sourceProperty == null)
            {
                throw new ArgumentNullException("sourceProperty");
            }
            if (targetProperties == null)
            {
                throw new ArgumentNullException("targetProperties");
            }

            // Each target gets its own handler on the same source: linking FullName to FirstName
            // means a FirstName change raises PropertyChanged for FullName. Targets are checked
            // one at a time, so a bad target later in the list throws after earlier ones are
            // registered.
            foreach (var property in targetProperties)
            {
                var targetPropertyName = ReflectionUtilities.GetQualifiedPropertyName(property);

                // This property can only handle properties of the class itself so reject properties that include "."
                if (targetPropertyName.Contains("."))
                {
                    var message = string.Format(CultureInfo.CurrentCulture, 
                                                "Attempt to link a dependent property with target property {0} in another class",
                                                targetPropertyName);

                    throw new InvalidOperationException(message);
                }

                RegisterOnPropertyChangedHandler(sourceProperty,
                    () => OnPropertyChanged(targetPropertyName));
            }
        }

        protected SimpleCommand NewSimpleCommand(Action execute)
        {
            return new SimpleCommand(execute);
        }

        private void EnsurePropertyChangedListener()
        {
            if (_propertyChangedListener == null)
            {
                _propertyChangedListener = new PropertyChangedListener(this);
            }
        }
    }
}
