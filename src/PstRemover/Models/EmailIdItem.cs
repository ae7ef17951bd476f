/*
 * Bindable row holding an email address, its source and a tick state that starts ticked. Each
 * setter raises PropertyChanged on every assignment, even when the value is unchanged. Both
 * strings start empty rather than null.
 */
using PstRemover.Core;

namespace PstRemover.Models
{
    public class EmailIdItem : ViewModelBase
    {
        private bool _isSelected = true;
        private string _email = "";
        private string _source = "";

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Source
        {
            get => _source;
            set
            {
                _source = value;
                OnPropertyChanged(nameof(Source));
            }
        }
    }
}
