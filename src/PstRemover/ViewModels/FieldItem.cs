/*
 * One checklist entry; IsSelected raises a change notice on every set so a bound checkbox and the
 * view model stay in step, while Name does not notify.
 */
using PstRemover.Core;

namespace PstRemover.ViewModels
{
    public class FieldItem : ViewModelBase
    {
        private bool _isSelected;

        public string Name { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
