/*
 * Base for bindable objects that raise PropertyChanged. SetProperty stores a new value and
 * notifies only when the value actually changes, and reports whether it did.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Values are compared with object.Equals, so setting an equal value raises no event. The
        /// true result lets a setter run extra work only on a real change.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T store, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(store, value))
            {
                return false;
            }
            store = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}
