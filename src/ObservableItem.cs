/*
 * Base class that raises INotifyPropertyChanged for a property name passed by subclasses, doing
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace Installer.Helpers
{
    public class ObservableItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
