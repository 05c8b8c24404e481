using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Base for models that raise PropertyChanged, naming the property by expression.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(ReflectionUtilities.GetPropertyName(property));
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
