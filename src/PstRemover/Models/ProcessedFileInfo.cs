/*
 * Bindable result row for one processed file, holding its name, item count, duplicate count and a
 * status text.
 */
using PstRemover.Core;
namespace PstRemover.Models
{
    public class ProcessedFileInfo:ObservableObject
    {
        private int _itemCount;
        private string _fileName;
        private int _duplicateItems;
        /// <summary>
        /// _fileName and _status start null, unlike the empty-string defaults in the other models.
        /// </summary>
        private string _status;
        public int ItemCount
        {
            get => _itemCount;
            // Uses SetProperty, so only a real change notifies. The other setters notify on every
            // assignment.
            set => SetProperty(ref _itemCount, value);
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));    
            }
        }
       public int DuplicateItems
        {
            get => _duplicateItems;
            set
            {
                _duplicateItems = value;
                OnPropertyChanged(nameof(DuplicateItems));
            }
        }
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

    }
}
