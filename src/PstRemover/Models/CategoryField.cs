/*
 * Bindable item for one comparable field, holding a display name, a selection flag and a numeric
 * property id, with change notifications so that bound views refresh when the flag or id changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace PstRemover.Models
{
    public class CategoryField : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Name raises no change notification, so a new value reaches bound views only if it is set
        /// before binding.
        /// </summary>
        public string Name { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The event fires on every assignment, even when the new value equals the old one.
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        private int _propertyId;

        public int PropertyId
        {
            get => _propertyId;
            set
            {
                _propertyId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
