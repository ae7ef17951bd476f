/*
 * Node of the folder tree: a root, a mail file or a folder, with a tick box, an item count, an
 * icon and child nodes. Ticking or unticking a node pushes the same value down to every
 * descendant. The optional SelectionChanged callback lets the owner record each change.
 * DisplayNameWithCount is re-notified whenever Name, ItemCount or ShowCount change.
 */
using PstRemover.Core;
using System;
using System.Collections.ObjectModel;
using Aspose.Email.Storage.Pst;

namespace PstRemover.Models
{
    public class SourceNode : ObservableObject
    {
        private int _itemCount;
        private bool _isSelected;
        /// <summary>
        /// The owner sets this after initialization, so an IsSelected in an object initializer runs
        /// before any callback exists.
        /// </summary>
        public Action<SourceNode, bool>? SelectionChanged { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Nothing happens unless the value really changes. The callback runs before the
                // children are updated, and each child's own setter then fires its callback and
                // recurses. Example: unticking a folder with two ticked children invokes three
                // callbacks, parent first.
                if (SetProperty(ref _isSelected, value))
                {
                    SelectionChanged?.Invoke(this, value);
                    foreach (var child in Children)
                    {
                        child.IsSelected = value;
                    }
                }
            }
        }
        private string _name = string.Empty;

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    OnPropertyChanged(nameof(DisplayNameWithCount));
                }
            }
        }
        private string _path = string.Empty;

        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }
        public int ItemCount
        {
            get => _itemCount;
            set
            {
                if (SetProperty(ref _itemCount, value))
                {
                    OnPropertyChanged(nameof(DisplayNameWithCount));
                }
            }
        }
        private bool _showCount = true;
        public bool ShowCount
        {
            get => _showCount;
            set
            {
                if (SetProperty(ref _showCount, value))
                {
                    OnPropertyChanged(nameof(DisplayNameWithCount));
                }
            }
        }
        /// <summary>
        /// Example: Name Inbox with ItemCount 12 shows Inbox (12), or just Inbox when ShowCount is
        /// false.
        /// </summary>
        public string DisplayNameWithCount
        {
            get
            {
                if (!ShowCount)
                    return Name;

                return $"{Name} ({ItemCount})";
            }
        }
        /// <summary>
        /// Starts empty, so nodes can be added without a null check.
        /// </summary>
        public ObservableCollection<SourceNode> Children { get; set; }
            = new ObservableCollection<SourceNode>();
        public string FilePath { get; set; }
        public string FolderPath { get; set; } = string.Empty;
        public string IconPath { get; set; } = "/Assets/root.png";
        private bool _isExpanded = true;

        private int GetFolderTotalItemCount(FolderInfo folder)
        {
            int total = 0;

            try
            {
                total += folder.ContentCount;

                foreach (var childFolder in folder.GetSubFolders())
                {
                    total += GetFolderTotalItemCount(childFolder);
                }
            }
            catch
            {
            }

            return total;
        }
        private string _status = "Pending";

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        /// <summary>
        /// Raises change notification on every set. The backing field starts true.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

    }
}
