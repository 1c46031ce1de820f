/*
 * Base class that raises PropertyChanged, so bound views can refresh whenever a subclass reports a
 * changed property name.
 */
using System.ComponentModel;

namespace LicenseRegistration {
    public abstract class BaseEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void Notify(string propertyName) {
            // An empty name or having no subscribers both make this a silent no-op.
            if (!string.IsNullOrEmpty(propertyName) && this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
