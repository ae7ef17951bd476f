/*
 * Bindable description of one chosen mail file: display name, path, size and date as text, and a
 * password. Each raises PropertyChanged on every set. IsSelected decides whether the folder view
 * lists the file.
 */
using Microsoft.Win32;
using PstRemover.Core;
using PstRemover.loggers;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage;
using PersonalStorage = Aspose.Email.Storage.Pst.PersonalStorage;

namespace PstRemover.Models
{
    public class OstPstFile : ObservableObject
    {
        private string _fileName = string.Empty;
        private string _size = string.Empty;
        private string _modificationDate = string.Empty;
        private string _password = string.Empty;

        private string _path = string.Empty;

        private bool _isSelected;

        /// <summary>
        /// Set per file when its store is password protected; only this assembly can set it.
        /// </summary>
        public bool IsPasswordProtected { get; internal set; }

        private bool IsPstCorrupt { get; set; }
        /// <summary>
        /// ViewPageViewModel lists a file only when this is true and its Path exists on disk.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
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
        public string Size
        {
            get => _size;
            set
            {
                _size = value;
                OnPropertyChanged(nameof(Size));
            }
        }

        public string ModificationDate
        {
            get => _modificationDate;
            set
            {
                _modificationDate = value;
                OnPropertyChanged(nameof(ModificationDate));
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }
        /// <summary>
        /// Full file path. The tree opens storage from it and uses it as the prefix of every folder
        /// selection key.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }
        /// <summary>
        /// Static and without change notification, unlike the instance Password, so bindings are
        /// not told when it changes.
        /// </summary>
        public static string Passwordnew { get; set; }

    }
}
