/*
 * Base class for bindable entities: subclasses call Notify with a property name so bound UI
 * refreshes.
 */
using System;
using System.ComponentModel;

namespace PenSoft
{
    public class BaseEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null or empty name raises nothing, so this cannot signal that all properties changed.
        /// </summary>
        public virtual void Notify(string propertyName)
        {
            if (!String.IsNullOrEmpty(propertyName) && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
