/*
 * Shows the selected mail files as a tickable folder tree with item counts, and gathers the
 * settings for the summary step. Each selected file that exists is opened with Aspose
 * PersonalStorage. LoadSelectedFilesInTreeView adds its top folders and BuildFolderTree recurses
 * below them. Folders matched by IsUnwantedFolder are hidden, and AddVisibleFolders attaches their
 * visible descendants to the nearest shown node. Each folder node gets a SelectionChanged callback
 * that records its path, and the paths below it, in the shared selection dictionary. Browse picks
 * an output folder, and Next checks that it exists before handing everything to SummaryViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using PstRemover.Core;
using PstRemover.loggers;
using PstRemover.Models;
using SelvaDex.Models;
namespace PstRemover.ViewModels
{
    public class ViewPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound tree source. After loading it holds one Root node whose children are the file
        /// nodes, each with its folder nodes below.
        /// </summary>
        public ObservableCollection<SourceNode> Nodes { get; set; } = new ObservableCollection<SourceNode>();
        public RelayCommand BackCommand { get; set; }
        public RelayCommand NextCommand { get; set; }
        public RelayCommand BrowseCommand { get; set; }

        /// <summary>
        /// The caller's list. Only entries with IsSelected and an existing file are shown, but the
        /// whole list goes on to the summary step.
        /// </summary>
        private readonly List<OstPstFile> _selectedFiles;
        /// <summary>
        /// The caller's dictionary, changed in place. Keys are a file path followed by
        /// backslash-joined folder names, and values say whether that folder is ticked.
        /// </summary>
        private readonly Dictionary<string, bool> _dictForFolderSelection;
        private string _destinationPath;
        private bool _emptyDeletedItemsFolder;

        private bool _emptyJunkItemsFolder;
        private DuplicateScope _selectedDuplicateScope;
        /// <summary>
        /// Display names are matched case-insensitively after trimming. Such folders get no node of
        /// their own, but their visible subfolders are still shown.
        /// </summary>
        private readonly HashSet<string> UnwantedFolders = new(StringComparer.OrdinalIgnoreCase)
        {
            "NON_IPM_SUBTREE",
            "IPM_SUBTREE",
            "EFORMS REGISTRY",
            "Finder",
            "Views",
            "Common Views",
            "Shortcuts",
            "RSS Feeds",
            "Sync Issues",
            "Root-Mailbox",
            "Root-Public",
            "Drizzle",
            "Organization Forms"
        };

        public ViewPageViewModel(
            List<OstPstFile> selectedFiles,
            Dictionary<string, bool> dictForFolderSelection,
            string destinationPath)
        {
            _selectedFiles = selectedFiles;
            _dictForFolderSelection = dictForFolderSelection;
            _destinationPath = destinationPath;
            // The shown destination starts at the Desktop whatever destinationPath was passed.
            // Path.Combine with one argument returns it as is, and the setter raises the change
            // notification.
            DestinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

            BackCommand = new RelayCommand(_ =>
            {
                // Switches the shell to the home page held by the MainViewModel singleton.
                MainViewModel.Instance.CurrentView = MainViewModel.Instance.HomePage;
            });

        NextCommand = new RelayCommand(_ =>
{
    try
    {
        // Both checks stop navigation with a message. The existence check catches a folder on a
        // drive that has since been removed.
        if (string.IsNullOrWhiteSpace(DestinationPath))
        {
                MessageBox.Show("Please select destination path.",
                "BelraRa",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        if (!Directory.Exists(DestinationPath))
        {
                MessageBox.Show("Destination path is not available. Please connect the drive or select a valid path.",
                "BelraRa",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        // Nodes is passed as the live collection, so the summary sees the tick state as it is now.
        // _destinationPath is the field the DestinationPath setter writes.
        MainViewModel.Instance.CurrentView =
            new SummaryViewModel(
                _selectedFiles,
                Nodes,
                _destinationPath,
                EmptyDeletedItemsFolder,
                EmptyJunkItemsFolder,
                 SelectedDuplicateScope
            );
    }
    catch (Exception)
    {

    }
});

            BrowseCommand = new RelayCommand(_ =>
{
    try
    {
        // Starts the dialog in the current destination when it still exists, otherwise on the
        // Desktop.
        var folderDialog = new OpenFolderDialog
        {
            Title = "Select Destination Folder",
            InitialDirectory = Directory.Exists(DestinationPath)
                ? DestinationPath
                : Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
        };

        bool? result = folderDialog.ShowDialog();
        if (result == true)
        {
            string selectedPath = folderDialog.FolderName;

            // Rejects the Windows and system directories and keeps the previous destination. A
            // path that GetFullPath cannot parse throws and lands in the catch below.
            if (IsInvalidDestinationPath(selectedPath))
            {
                    MessageBox.Show("Invalid destination path. Please select another folder.",
                   "BelraRa",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            DestinationPath = selectedPath;
        }
    }
    catch (Exception ex)
    {

        CLogger.GetObject().WriteLog(ex.Message);
    }
});
            // Runs in the constructor, so every selected file is opened and walked before the page
            // object exists.
            LoadSelectedFilesInTreeView();
            
        }

        /// <summary>
        /// Same as the main constructor, with the Desktop as destinationPath.
        /// </summary>
        public ViewPageViewModel(
            List<OstPstFile> selectedFiles,
            Dictionary<string, bool> dictForFolderSelection)
            : this(
                  selectedFiles,
                  dictForFolderSelection,
                  Environment.GetFolderPath(Environment.SpecialFolder.Desktop))
        {
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public string DestinationPath
        {
            get => _destinationPath;
            set
            {
                _destinationPath = value;
                OnPropertyChanged(nameof(DestinationPath));
            }
        }
        /// <summary>
        /// Rebuilds Nodes from scratch, and the nested try blocks limit the damage from errors. An
        /// error in one top folder skips only that folder. An error elsewhere in a file drops that
        /// file's node. An error outside the loop leaves Nodes empty, because the root is added
        /// last.
        /// </summary>
        private void LoadSelectedFilesInTreeView()
        {
            try
            {
                Nodes.Clear();
                var rootnode = new SourceNode()
                {
                    Name = "Root",
                    IsSelected = true,
                    ShowCount = false,
                    IconPath = "/assets/root.png",
                    IsExpanded = true,
                };
                foreach (var file in _selectedFiles.Where(f => f.IsSelected))
                {
                    try
                    {
                        // Files moved or deleted since selection are skipped without a message or
                        // log entry.
                        if (!System.IO.File.Exists(file.Path))
                            continue;
                        // The file node hides its count (ShowCount false) but still sums folder
                        // totals into ItemCount below.
                        var pstNode = new SourceNode()
                        {
                            Name = file.FileName,
                            Path = file.Path,
                            IsSelected = true,
                            ItemCount = 0,
                            ShowCount = false,
                            IconPath = "/assets/outlooknew.png",
                            IsExpanded = true
                        };
                        // The storage is disposed once this file's folders have been walked.
                        using (var personalStorage = PersonalStorage.FromFile(file.Path))
                        {
                            var subFolders = GetSafeSubFolders(personalStorage.RootFolder);
                            foreach (var folder in subFolders)
                            {
                                try
                                {
                                    // Key example: file C:\mail\a.pst and folder Inbox give
                                    // C:\mail\a.pst\Inbox. A hidden top folder such as IPM_SUBTREE
                                    // gets no node. Its children hang directly under the file node
                                    // but keep keys like C:\mail\a.pst\IPM_SUBTREE\Inbox.
                                    string currentPath = file.Path + "\\" + folder.DisplayName; if (IsUnwantedFolder(folder.DisplayName))
                                    {
                                        AddVisibleFolders(
                                                 folder,
                                                 pstNode,
                                                 file.Path,
                                                file.Path + "\\" + folder.DisplayName
                                                );


                                        continue;
                                    }
                                    // ownCount is what the node shows, while totalCount also
                                    // includes visible subfolders and only feeds the file node.
                                    // Example: an Inbox of 10 items with a subfolder of 5 shows
                                    // Inbox (10) and adds 15 to the file. Folders reached through
                                    // a hidden top folder add nothing to this sum.
                                    int ownCount = GetFolderOwnItemCount(folder);
                                    int totalCount = GetFolderTotalItemCount(folder);
                                    var rootFolderNode = new SourceNode()
                                    {
                                        Name = folder.DisplayName,
                                        FolderPath = currentPath,
                                        FolderInfo = folder,
                                        IsSelected = true,
                                        ItemCount = ownCount,
                                        ShowCount = true,
                                        IconPath = GetFolderIconPath(folder.DisplayName),
                                        IsExpanded = false,
                                    };
                                    // An existing entry keeps its value. A new path starts as
                                    // selected, matching IsSelected = true on the node.
                                    if (!_dictForFolderSelection.ContainsKey(currentPath))
                                        _dictForFolderSelection[currentPath] = true;

                                    // Set after the initializer, so the initial IsSelected = true
                                    // does not fire it. currentPath is declared inside the loop,
                                    // so each callback captures its own path.
                                    rootFolderNode.SelectionChanged = (node, isSelected) =>
                                    {
                                        _dictForFolderSelection[currentPath] = isSelected;

                                        UpdateChildSelectionInDictionary(
                                            node,
                                            isSelected,
                                            currentPath
                                        );
                                    };
                                    pstNode.ItemCount += totalCount;
                                    pstNode.Children.Add(rootFolderNode);
                                    // Children are built after the node is attached, and recursion
                                    // depth follows folder nesting.
                                    BuildFolderTree(
                                        folder,
                                        rootFolderNode,
                                        currentPath
                                    );
                                }
                                catch (Exception ex)
                                {
                                    CLogger.GetObject().WriteLog(ex.Message);
                                }
                            }
                        }
                        rootnode.Children.Add(pstNode);
                    }
                    catch (Exception ex)
                    {
                        CLogger.GetObject().WriteLog(ex.Message);
                    }
                }
                Nodes.Add(rootnode);
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Applies the same node building as the top-level loop recursively, minus the file-level
        /// totals. An error on one child is logged, and only that child's subtree is lost.
        /// </summary>
        private void BuildFolderTree(
            FolderInfo folder,
            SourceNode parentNode,
            string currentFolderPath)
        {
            var subFolders = GetSafeSubFolders(folder);
            foreach (var child in subFolders)
            {
                try
                {
                    string childPath =
                        currentFolderPath + "\\" + child.DisplayName;
                    // A hidden child gets no node. Its visible descendants attach to parentNode,
                    // with keys that still include the hidden name.
                    if (IsUnwantedFolder(child.DisplayName))
                    {
                        AddVisibleFolders(
                            child,
                            parentNode,
                            currentFolderPath,
                            currentFolderPath + "\\" + child.DisplayName
                        );

                        continue;
                    }
                    int ownCount = GetFolderOwnItemCount(child);
                    var childNode = new SourceNode()
                    {
                        Name = child.DisplayName,
                        FolderInfo = child,
                        FolderPath = childPath,
                        IsSelected = true,
                        ItemCount = ownCount,
                        IconPath = GetFolderIconPath(child.DisplayName),
                        ShowCount = true,
                        IsExpanded = false,
                    };
                    if (!_dictForFolderSelection.ContainsKey(childPath))
                        _dictForFolderSelection[childPath] = true;
                    childNode.SelectionChanged = (node, isSelected) =>
                    {
                        _dictForFolderSelection[childPath] = isSelected;

                        UpdateChildSelectionInDictionary(
                            node,
                            isSelected,
                            childPath
                        );
                    };
                    parentNode.Children.Add(childNode);
                    BuildFolderTree(
                        child,
                        childNode,
                        childPath
                        );
                }
                catch (Exception ex)
                {
                    CLogger.GetObject().WriteLog(ex.Message);
                }
            }
        }
        /// <summary>
        /// The first matching substring wins, so order matters. Deleted Mail gives delete.png
        /// rather than mail.png, Sent Mail gives sent.png, and junk folders get the plain folder
        /// icon. Blank or unmatched names get root.png.
        /// </summary>
        private string GetFolderIconPath(string folderName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(folderName))
                    return "/Assets/root.png";
                string lower = folderName.Trim().ToLower();
                if (lower.Contains("deleted"))
                    return "/Assets/delete.png";
                if (lower.Contains("junk"))
                    return "/Assets/folder.png";
                if (lower.Contains("inbox"))
                    return "/Assets/inbox.png";
                if (lower.Contains("sent"))
                    return "/Assets/sent.png";
                if (lower.Contains("calendar"))
                    return "/Assets/calendar.png";
                if (lower.Contains("contact"))
                    return "/Assets/contacts.png";
                if (lower.Contains("task"))
                    return "/Assets/task.png";
                if (lower.Contains("mail"))
                    return "/Assets/mail.png";
                if (lower.Contains("note"))
                    return "/Assets/notes.png";
                return "/Assets/root.png";
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
                return "/Assets/root.png";
            }
        }
        /// <summary>
        /// Blank names count as hidden. Besides the exact names, any name starting with ~MAPISP,
        /// Root - Mailbox or Root - Public is hidden, ignoring case.
        /// </summary>
        private bool IsUnwantedFolder(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName))
                return true;
            folderName = folderName.Trim();
            return UnwantedFolders.Contains(folderName) ||
                   folderName.StartsWith("~MAPISP", StringComparison.OrdinalIgnoreCase) ||
                   folderName.StartsWith("Root - Mailbox", StringComparison.OrdinalIgnoreCase) ||
                   folderName.StartsWith("Root - Public", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Counts only the items directly in this folder. A read failure is logged and counted as
        /// 0.
        /// </summary>
        private int GetFolderOwnItemCount(FolderInfo folder)
        {
            try
            {
                return folder.ContentCount;
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);

                return 0;
            }
        }
        /// <summary>
        /// Recursive total of this folder and its visible subfolders, where a hidden subfolder is
        /// skipped along with everything below it. Example: Inbox 10, child Work 5 and a hidden
        /// child with 7 give 15. A failed count read adds 0, but recursion still continues.
        /// </summary>
        private int GetFolderTotalItemCount(FolderInfo folder)
        {
            if (folder == null)
                return 0;
            int totalCount = 0;
            try
            {
                totalCount = folder.ContentCount;
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog("Unable to read count: " + ex.Message);

            }
            var subFolders = GetSafeSubFolders(folder);
            foreach (FolderInfo child in subFolders)
            {
                if (IsUnwantedFolder(child.DisplayName))
                    continue;
                totalCount += GetFolderTotalItemCount(child);
            }
            return totalCount;
        }
        /// <summary>
        /// Writes isSelected for the given path and, recursively, for each descendant. A child's
        /// key is the parent key plus a backslash plus its FolderInfo display name, or its Name
        /// when FolderInfo is null. The IsSelected cascade in SourceNode also fires each child's
        /// own callback, so descendants can be written more than once.
        /// </summary>
        private void UpdateChildSelectionInDictionary(
            SourceNode? node,
            bool isSelected,
            string currentFolderPath)
        {
            try
            {
                if (node == null) return;
                _dictForFolderSelection[currentFolderPath] = isSelected;

                foreach (var child in node.Children)
                {
                    if (child == null) continue;
                    string childName =
                        child.FolderInfo?.DisplayName ?? child.Name;
                    if (string.IsNullOrWhiteSpace(childName)) continue;
                    string childFolderPath =
                        currentFolderPath + "\\" + childName;
                    _dictForFolderSelection[childFolderPath] = isSelected;
                    UpdateChildSelectionInDictionary(
                        child,
                        isSelected,
                        childFolderPath
                    );
                }
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Read by NextCommand and passed to SummaryViewModel together with EmptyJunkItemsFolder.
        /// SetProperty notifies only on a change.
        /// </summary>
        public bool EmptyDeletedItemsFolder
        {
            get => _emptyDeletedItemsFolder;
            set => SetProperty(ref _emptyDeletedItemsFolder, value);
        }
        public bool EmptyJunkItemsFolder
        {
            get => _emptyJunkItemsFolder;
            set => SetProperty(ref _emptyJunkItemsFolder, value);
        }

        /// <summary>
        /// Normalizes both sides to a full path with trailing separators removed, in lower case. It
        /// then rejects the Windows folder, the system folder and anything under them. Example:
        /// C:\Windows\Temp becomes c:\windows\temp, which starts with c:\windows\ and is rejected.
        /// C:\WindowsData passes, because a backslash is appended before the prefix test.
        /// </summary>
        private bool IsInvalidDestinationPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return true;
            string fullPath = System.IO.Path.GetFullPath(path)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                .ToLowerInvariant();
            string windowsPath =
                Environment.GetFolderPath(Environment.SpecialFolder.Windows)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                .ToLowerInvariant();
            string systemPath =
                Environment.SystemDirectory
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                .ToLowerInvariant();
            return
                fullPath == windowsPath ||
                fullPath.StartsWith(windowsPath + "\\") ||
                fullPath == systemPath ||
                fullPath.StartsWith(systemPath + "\\");
        }
        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates it. Any failure reading
        /// HasSubFolders or the subfolder list yields an empty sequence instead of throwing. A
        /// GetSubFolders failure is logged with the folder's name and entry ID. Null entries are
        /// skipped.
        /// </summary>
        private IEnumerable<FolderInfo> GetSafeSubFolders(FolderInfo folder)
        {
            if (folder == null)
                yield break;
            try
            {
                if (!folder.HasSubFolders)
                    yield break;
            }
            catch
            {
                yield break;
            }
            FolderInfoCollection? subFolders = null;
            try
            {
                subFolders = folder.GetSubFolders();
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(
                    $"Failed folder: {folder.DisplayName} | EntryId: {folder.EntryIdString} | {ex}"
                );
                yield break;
            }
            if (subFolders == null)
                yield break;
            foreach (FolderInfo child in subFolders)
            {
                if (child == null)
                    continue;
                yield return child;
            }
        }
        /// <summary>
        /// Bound through the two radio-style properties below and passed to SummaryViewModel by
        /// Next.
        /// </summary>
        public DuplicateScope SelectedDuplicateScope
        {
            get => _selectedDuplicateScope;
            set => SetProperty(ref _selectedDuplicateScope, value);
        }
        /// <summary>
        /// Setting true selects WithinFolder and notifies the other option. Setting false is
        /// ignored, so an option is cleared only by choosing the other.
        /// </summary>
        public bool IsWithinFolderChecked
        {
            get => SelectedDuplicateScope == DuplicateScope.WithinFolder;
            set
            {
                if (value)
                {
                    SelectedDuplicateScope = DuplicateScope.WithinFolder;
                    OnPropertyChanged(nameof(IsAcrossFolderChecked));
                }
            }
        }
        public bool IsAcrossFolderChecked
        {
            get => SelectedDuplicateScope == DuplicateScope.AcrossFolder;
            set
            {
                if (value)
                {
                    SelectedDuplicateScope = DuplicateScope.AcrossFolder;
                    OnPropertyChanged(nameof(IsWithinFolderChecked));
                }
            }
        }
        /// <summary>
        /// Walks below a hidden folder and attaches visible folders to parentNode. Hidden levels
        /// recurse with the same parent, so several hidden layers flatten into one.
        /// visibleParentPath only builds the path passed down, while node FolderPath and dictionary
        /// keys use actualParentPath, which keeps the hidden names.
        /// </summary>
        private void AddVisibleFolders(FolderInfo folder, SourceNode parentNode, string visibleParentPath, string actualParentPath)
        {
            var subFolders = GetSafeSubFolders(folder);
            foreach (var child in subFolders)
            {
                try
                {
                    string childActualPath = actualParentPath + "\\" + child.DisplayName;
                    if (IsUnwantedFolder(child.DisplayName))
                    {
                        AddVisibleFolders(child, parentNode, visibleParentPath, childActualPath);
                        continue;
                    }
                    string childVisiblePath = visibleParentPath + "\\" + child.DisplayName;
                    int ownCount = GetFolderOwnItemCount(child);
                    var childNode = new SourceNode()
                    {
                        Name = child.DisplayName,
                        FolderInfo = child,
                        FolderPath = childActualPath,
                        IsSelected = true,
                        ItemCount = ownCount,
                        ShowCount = true,
                        IconPath = GetFolderIconPath(child.DisplayName),
                        IsExpanded = false,
                    };
                    // Same defaulting and callback wiring as BuildFolderTree, keyed by the actual
                    // path.
                    if (!_dictForFolderSelection.ContainsKey(childActualPath))
                        _dictForFolderSelection[childActualPath] = true;
                    childNode.SelectionChanged = (n, isSelected) =>
                   {
                       _dictForFolderSelection[childActualPath] = isSelected;

                       UpdateChildSelectionInDictionary(
                           n,
                           isSelected,
                           childActualPath
                       );
                   };

                    parentNode.Children.Add(childNode);
                    AddVisibleFolders(child, childNode, childVisiblePath, childActualPath);
                }
                catch (Exception ex)
                {
                    CLogger.GetObject().WriteLog(ex.Message);
                }
            }
        }
    }
}
