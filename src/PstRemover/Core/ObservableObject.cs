/*
 * Base for bindable models. It raises PropertyChanged by member name and carries a FolderInfo slot
 * that every subclass inherits.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Aspose.Email.Storage.Pst;

namespace PstRemover.Core
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public FolderInfo FolderInfo { get; set; }
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Compares with object.Equals. It notifies and returns true only when the value changed,
        /// so callers can chain extra notifications.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
