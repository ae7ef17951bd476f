/*
 * Backs the start page where mailbox data files are gathered before scanning. Files come in
 * through a multi-select file dialog or a recursive folder search. Each file is opened with
 * Aspose.Email and kept only if that succeeds, and a protected .pst file is kept only after the
 * user gives a valid password. Every accepted file is added to OstPstFiles, checked, and hooked so
 * that toggling its IsSelected recomputes the header IsAllSelected flag, with _isUpdatingSelection
 * keeping the two from feeding back into each other. The Next command passes a snapshot of the
 * checked files to a new ViewPageViewModel and switches the main view through
 * MainViewModel.Instance.
 */
using Microsoft.Win32;
using PstRemover.Core;
using PstRemover.loggers;
using PstRemover.Models;
using PstRemover.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
namespace PstRemover.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Derived rather than stored, so it cannot raise its own change notice; the
        /// CollectionChanged handler in the constructor does that after every add, remove or clear.
        /// </summary>
        public bool IsFilesEmpty
        {
            get { return OstPstFiles == null || OstPstFiles.Count == 0; }
        }

        public RelayCommand AddFilesCommand { get; set; }
        public RelayCommand AddFolderCommand { get; set; }
        public RelayCommand RemoveCommand { get; set; }
        public RelayCommand RemoveAllCommand { get; set; }
        public RelayCommand NextCommand { get; set; }
        public bool IsPstOstSelected
        {
            get { return _isPstOstSelected; }
            set
            {
                _isPstOstSelected = value;
                OnPropertyChanged(nameof(IsPstOstSelected));
            }
        }


        private bool _isOutlookSelected;
        public bool IsOutlookSelected
        {
            get { return _isOutlookSelected; }
            set
            {
                _isOutlookSelected = value;
                OnPropertyChanged(nameof(IsOutlookSelected));
            }
        }
        private bool IsPstOrOstFile(string filePath)
        {
            return filePath.EndsWith(".pst", StringComparison.OrdinalIgnoreCase) ||
                   filePath.EndsWith(".ost", StringComparison.OrdinalIgnoreCase);
        }

        

        public ObservableCollection<OstPstFile> OstPstFiles { get; set; } = new ObservableCollection<OstPstFile>();

        /// <summary>
        /// Passed as is to ViewPageViewModel by the Next command.
        /// </summary>
        public Dictionary<string, bool> m_dictForFolderSelection = new Dictionary<string, bool>();

        /// <summary>
        /// Re-entrancy guard shared by the IsAllSelected setter and RefreshIsAllSelected. While one
        /// of them is pushing a change, the other returns early, so the header checkbox and the
        /// per-file checkboxes do not keep resetting each other.
        /// </summary>
        private bool _isUpdatingSelection;

        private bool _isPstOstSelected = true; // default selected

        public HomeViewModel()
        {
            OstPstFiles = new ObservableCollection<OstPstFile>();

            // Each chosen file goes through a duplicate check, a readability check and, for a
            // protected .pst file, a password check, and is added only after all of them. An
            // exception for one file is logged and skips only that file. The outer catch covers
            // failures outside the per-file work, such as the dialog itself.
            AddFilesCommand = new RelayCommand(o =>
            {
                try
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog
                    {
                        Title = "Select PST Files",
                        Filter = "(*.pst;*.ost)|*.pst;*.ost",
                        Multiselect = true
                    };

                    if (dialog.ShowDialog() == true)
                    {
                        foreach (string fileName in dialog.FileNames)
                        {
                            try
                            {
                                // Paths are compared case-insensitively, so C:\Mail\a.pst and
                                // c:\mail\A.PST count as the same file, and the second is rejected
                                // with a message.
                                if (OstPstFiles.Any(x => x.Path.Equals(fileName, StringComparison.OrdinalIgnoreCase)))
                                {
                                    MessageBox.Show("This PST file is already added:\n" + Path.GetFileName(fileName), "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                                    continue;
                                }

                                FileInfo info = new FileInfo(fileName);

                                // Size is a display string such as 1.5 KB from FormatFileSize, and
                                // the date uses a 12-hour clock with an AM/PM marker.
                                OstPstFile file = new OstPstFile()
                                {
                                    Path = fileName,
                                    FileName = info.Name,
                                    Size = FormatFileSize(info.Length),
                                    ModificationDate = info.LastWriteTime.ToString("dd-MM-yyyy hh:mm:ss tt"),
                                    IsSelected = true
                                };

                                // ✅ CHECK IF FILE IS PROTECTED / CORRUPTED
                                if (!IsValidOstPstFile(fileName))
                                {
                                    MessageBox.Show("This PST file is corrupted or open in another platform:\n" + Path.GetFileName(fileName), "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                                    continue;
                                }

                                // ✅ CHECK ENCRYPTED PST PASSWORD
                                using (Aspose.Email.Storage.Pst.PersonalStorage pstStorage = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(fileName))
                                {
                                    // Only files with a .pst extension are asked for a password;
                                    // an .ost file goes straight to being added. The using block
                                    // closes the store on every path out, including each continue.
                                    if (fileName.EndsWith(".pst", StringComparison.OrdinalIgnoreCase) && pstStorage.Store.IsPasswordProtected)
                                    {
                                        file.IsPasswordProtected = true;

                                        string password = AskPstPassword(Path.GetFileName(fileName));

                                        // A cancelled password dialog returns null, which is
                                        // handled the same as a blank entry: the file is skipped.
                                        if (string.IsNullOrWhiteSpace(password))
                                        {
                                            MessageBox.Show("Password is required for this PST file.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                                            continue;
                                        }

                                        // The entered password is checked against the store before
                                        // the file is accepted. A wrong one skips the file rather
                                        // than asking again.
                                        if (!pstStorage.Store.IsPasswordValid(password))
                                        {
                                            MessageBox.Show("Invalid PST password. Please enter correct password.", "BelraRa",  MessageBoxButton.OK, MessageBoxImage.Information);
                                            continue;
                                        }

                                        file.Password = password;
                                    }

                                    // Add raises CollectionChanged, which refreshes IsFilesEmpty
                                    // and the command states. The hook and refresh then keep
                                    // IsAllSelected in step: adding a checked file to a list where
                                    // one file is unchecked leaves it false.
                                    OstPstFiles.Add(file);
                                    SubscribeFileSelection(file);
                                    RefreshIsAllSelected();
                                }
                            }
                            catch (Exception ex)
                            {
                                CLogger.GetObject().WriteLog(ex.Message, 156);
                            }
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    CLogger.GetObject().WriteLog(ex.Message, 164);
                    MessageBox.Show("Unable to read PST file. It may be corrupted or already open.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });



            // Searches the chosen folder and all its subfolders for .pst and .ost files, matching
            // the extension case-insensitively. An exception while listing, such as from a
            // subfolder that cannot be read, lands in the outer catch, and no file from that
            // folder is added. Duplicates are skipped here without a message, and files are only
            // checked for readability, with no password prompt.
            AddFolderCommand = new RelayCommand(o =>
            {
                try
                {

                    var dialog = new Microsoft.Win32.OpenFolderDialog();

                    if (dialog.ShowDialog() == true)
                    {
                        var pstFiles = Directory.GetFiles(dialog.FolderName, "*.*", SearchOption.AllDirectories)
                                        .Where(f => f.EndsWith(".pst", StringComparison.OrdinalIgnoreCase) ||
                                                    f.EndsWith(".ost", StringComparison.OrdinalIgnoreCase))
                                        .ToList();

                        foreach (string fileName in pstFiles)
                        {
                            try
                            {
                                if (OstPstFiles.Any(x => x.Path.Equals(fileName, StringComparison.OrdinalIgnoreCase)))
                                    continue;

                                FileInfo info = new FileInfo(fileName);

                                OstPstFile file = new OstPstFile()
                                {
                                    Path = fileName,
                                    FileName = info.Name,
                                    Size = FormatFileSize(info.Length),
                                    ModificationDate = info.LastWriteTime.ToString("dd-MM-yyyy hh:mm:ss tt"),
                                    IsSelected = true
                                };

                                // CHECK IF FILE IS VALID
                                if (!IsValidOstPstFile(fileName))
                                {
                                    MessageBox.Show("This PST/OST file is corrupted or open in another platform:\n" + Path.GetFileName(fileName), "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                                    continue;
                                }

                                OstPstFiles.Add(file);
                                SubscribeFileSelection(file);
                                RefreshIsAllSelected();
                            }
                            catch (Exception ex)
                            {
                                CLogger.GetObject().WriteLog(ex.Message, 229);
                            }
                        }

                    }

                }
                catch (Exception ex)
                {
                    CLogger.GetObject().WriteLog(ex.Message, 237);
                    MessageBox.Show("Unable to read PST files from folder.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });

            // The second delegate is the can-execute test. It is evaluated again when WPF
            // re-queries commands, which the CollectionChanged handler requests.
            RemoveCommand = new RelayCommand(o =>
            {
                Remove();
            }, o => OstPstFiles.Any(x => x.IsSelected));  // Button enabled only if at least one checked

            RemoveAllCommand = new RelayCommand(o =>
            {
                RemoveAll();
            }, o => OstPstFiles.Any());

            NextCommand = new RelayCommand(o =>
            {
                try
                {
                    
                    // ToList takes a snapshot, so later edits to OstPstFiles on this page do not
                    // change what the next page received.
                    var selectedPstFiles = OstPstFiles.Where(x => x.IsSelected).ToList();

                    if (selectedPstFiles.Count == 0)
                    {
                        MessageBox.Show("Please select at least one PST file.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // Relies on MainViewModel having set Instance in its constructor before
                    // creating this view model.
                    MainViewModel.Instance.ViewPage = new ViewPageViewModel(selectedPstFiles,m_dictForFolderSelection); // pass selected files instead of ObservableCollection
                    MainViewModel.Instance.CurrentView = MainViewModel.Instance.ViewPage;
                }
                catch (Exception ex)
                {
                    CLogger.GetObject().WriteLog(ex.Message, 278);
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            });

            // Command can-execute states depend on the file count, so every change to the list
            // both notifies IsFilesEmpty and asks WPF to re-query the commands.
            OstPstFiles.CollectionChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(IsFilesEmpty));
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            };
        }

        #region Methods

        /// <summary>
        /// Removes every checked file. The ToList snapshot is needed because removing items while
        /// enumerating a Where query over the same collection would throw. With three files of
        /// which two are checked, one unchecked file remains and IsAllSelected becomes false; if
        /// nothing remains, it is false because the count is zero.
        /// </summary>
        private void Remove()
        {
            try
            {
                var selectedFiles = OstPstFiles.Where(x => x.IsSelected).ToList();

                foreach (var file in selectedFiles)
                {
                    OstPstFiles.Remove(file);
                }

                RefreshIsAllSelected();
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message, 309);
            }
        }//Remove

        /// <summary>
        /// Setting this from the header checkbox copies the value to every file. Each file then
        /// raises IsSelected, which calls RefreshIsAllSelected, and the guard makes those calls
        /// return at once. Without the guard, after the first file the refresh would find other
        /// files still unchecked and flip this back to false in the middle of the loop. When
        /// RefreshIsAllSelected sets this property itself, the guard is already on, so the files
        /// are left untouched.
        /// </summary>
        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                // The files are updated only when SetProperty reports that the value actually
                // changed.
                if (SetProperty(ref _isAllSelected, value))
                {
                    if (_isUpdatingSelection) return;

                    _isUpdatingSelection = true;

                    foreach (var file in OstPstFiles)
                        file.IsSelected = value;

                    _isUpdatingSelection = false;
                }
            }
        }

        private bool _isAllSelected;

        /// <summary>
        /// Clears the list only after the user answers Yes. Clear raises a reset that updates
        /// IsFilesEmpty, and setting IsAllSelected to false then loops over an empty list, so it
        /// only unchecks the header.
        /// </summary>
        private void RemoveAll()
        {
            try
            {
                var result = MessageBox.Show(
                "Do you want to remove all files?", "BelraRa",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    OstPstFiles.Clear();
                    IsAllSelected = false;
                }
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message, 333);
            }
        }//Remove All

        /// <summary>
        /// Divides by 1024 at each step and stops at the first unit whose value is under 1024,
        /// showing up to two decimals. For example, 1023 gives 1023 Bytes, 1536 gives 1.5 KB, and
        /// 5000000 gives 4882.81 KB, then 4.77 MB. Sizes of 1024 GB and above are shown in TB. The
        /// decimal mark follows the current culture.
        /// </summary>
        private string FormatFileSize(long bytes)
        {
            if (bytes < 1024)
                return $"{bytes} Bytes";

            double kb = bytes / 1024.0;
            if (kb < 1024)
                return $"{kb:0.##} KB";

            double mb = kb / 1024.0;
            if (mb < 1024)
                return $"{mb:0.##} MB";

            double gb = mb / 1024.0;
            if (gb < 1024)
                return $"{gb:0.##} GB";

            double tb = gb / 1024.0;
            return $"{tb:0.##} TB";
        }

        /// <summary>
        /// The header is checked only when the list is non-empty and every file is checked. An
        /// empty list gives false, where All alone would give true.
        /// </summary>
        private void RefreshIsAllSelected()
        {
            if (_isUpdatingSelection) return;

            _isUpdatingSelection = true;

            IsAllSelected = OstPstFiles.Count > 0 &&
                            OstPstFiles.All(f => f.IsSelected);

            _isUpdatingSelection = false;

        }

        /// <summary>
        /// Only IsSelected changes trigger a refresh; other property changes on the file are
        /// ignored, and so is a null item.
        /// </summary>
        private void SubscribeFileSelection(OstPstFile fileItem)
        {
            try
            {
                if (fileItem == null) return;

                fileItem.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(OstPstFile.IsSelected))
                    {
                        

                        RefreshIsAllSelected();
                    }
                };
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message, 392);
            }
        }

        /// <summary>
        /// Tests readability only: success means Aspose.Email could open the store, and the store
        /// is closed right away. Any exception, such as from a damaged file or one held open by
        /// another program, returns false.
        /// </summary>
        private bool IsValidOstPstFile(string filePath)
        {
            try
            {
                
                using (Aspose.Email.Storage.Pst.PersonalStorage pstStorage = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(filePath))
                {
                 
                    return true;
                }
            }
            catch (Exception)
            {
               
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Shows the modal password window for the named file. Returns the typed password only when
        /// the dialog result is true; closing or cancelling gives null.
        /// </summary>
        private string AskPstPassword(string fileName)
        {
            PasswordWindow win = new PasswordWindow(fileName);

            bool? result = win.ShowDialog();

            if (result == true)
            {
                return win.Password;
            }

            return null;
        }

    }//End of class
}//End of NameSpace
