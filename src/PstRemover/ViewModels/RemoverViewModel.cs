/*
 * Runs the duplicate-removal pass over the chosen mailbox files on a worker thread and reports
 * progress to the bound view. For each selected file it opens the source store, creates a Unicode
 * output store in the destination folder and copies each selected folder's items that pass the
 * type and date filters, rebuilding the folder path in the output. When duplicate handling is on,
 * a first pass counts a normalized key per item, and the second pass uses those counts to keep,
 * drop, move, flag or expire copies. One cancellation source, set by the Stop command, is checked
 * between steps, and licence checks decide the trial limit.
 */
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using SelvaDex.Models;
using SelvaDex.ToolDetails;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using PstRemover.Core;
using PstRemover.loggers;
using PstRemover.Models;
using LicenseApi;

namespace PstRemover.ViewModels
{
    /// <summary>
    /// Every option chosen on earlier screens is held in a readonly field set once in the
    /// constructor, so the worker thread only reads them. During a run, only the bound progress
    /// properties, the grid rows and the duplicate bookkeeping collections change.
    /// </summary>
    public class RemoverViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps a category name ("Mail", "Contact", "Calendar", "Task", "Notes" or "Journals") to
        /// the field labels picked for it. Only IsDuplicateFieldSelected reads it. With no entry
        /// for a category, that type's key holds only its tag and GetDuplicateKey returns an empty
        /// key, so no item of that type is treated as a duplicate.
        /// </summary>
        private readonly Dictionary<string, List<string>> _selectedDuplicateFields;
        /// <summary>
        /// WithinFolder makes the key builders prefix every key with the item's relative folder
        /// path, so equal items in different folders never match. Any other value compares keys
        /// across all folders of the same file.
        /// </summary>
        private readonly DuplicateScope _duplicateScope;
        /// <summary>
        /// Custom date ranges from the date popup. A null argument becomes an empty list, and an
        /// empty list lets every item through when the predefined filter is off.
        /// </summary>
        private readonly List<SummaryViewModel.DateRangeModel> _dateRanges;
        private readonly List<OstPstFile> _selectedFiles;
        private readonly ObservableCollection<SourceNode> _nodes;
        private readonly bool _emptyDeletedItemsFolder;
        private readonly bool _emptyJunkItemsFolder;
        private readonly bool _isMailChecked;
        private readonly bool _isCalendarChecked;
        private readonly bool _isContactChecked;
        private readonly bool _isTaskChecked;
        private readonly bool _isNoteChecked;
        private readonly bool _isJournalChecked;
        /// <summary>
        /// Turns on the counting pass even when the action is keep-one deletion, and is the switch
        /// IsDuplicateItem checks before it compares anything.
        /// </summary>
        private readonly bool _skipDuplicateItems;
        /// <summary>
        /// When set, output is split into numbered parts once the current part's file reaches the
        /// size limit; the file names also gain a "_PartN" suffix.
        /// </summary>
        private readonly bool _isFileSizeChecked;
        /// <summary>
        /// Read together with _fileSizeUnit by GetSizeLimitBytes to give the byte limit, e.g. 500
        /// with "MB" gives 524288000 bytes.
        /// </summary>
        private readonly double _fileSizeValue;
        private readonly string _fileSizeUnit;
        /// <summary>
        /// What happens to the copies of an item whose key occurs more than once in the file;
        /// applied by the duplicate branch in ProcessSingleFile and by HandleDuplicateItem.
        /// </summary>
        private readonly DuplicateAction _duplicateAction;
        /// <summary>
        /// Folder created under the output root for the move-to-selected-folder actions.
        /// GetOrCreateOutputFolder splits it on backslashes, so a value such as "Dupes\Mail" makes
        /// a nested path.
        /// </summary>
        private readonly string _duplicateFolderName;
        /// <summary>
        /// When true, GetDuplicateKey builds one key from the checkbox fields below for every item
        /// type and ignores the per-category map in _selectedDuplicateFields.
        /// </summary>
        private readonly bool _isGeneralCriteria;
        private readonly bool _isBodyTextChecked;
        private readonly bool _isSubjectChecked;
        private readonly bool _isSenderEmailChecked;
        private readonly bool _isSenderNameChecked;
        private readonly bool _isReceiverNameChecked;
        private readonly bool _isInternetHeaderChecked;
        private readonly bool _isAttachmentFilesChecked;
        private readonly bool _isDateTimeChecked;

        /// <summary>
        /// Per-folder key sets used by IsDuplicateItem when the scope is not AcrossFolder, keyed by
        /// folder path ignoring case and cleared at the start of each file.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _folderDuplicateCheckers =
            new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Single key set used by IsDuplicateItem for AcrossFolder scope; a failed Add on it means
        /// the key was already seen in the current file.
        /// </summary>
        private readonly HashSet<string> _fileDuplicateChecker =
            new(StringComparer.OrdinalIgnoreCase);

        public RelayCommand HomeCommand { get; set; }
        public RelayCommand OpenDestinationPathCommand { get; set; }
        public RelayCommand StopCommand { get; set; }

        private string _destinationPath;
        /// <summary>
        /// Checked again before each file is written and before the folder is opened, and created
        /// when missing at both points.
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

        public string CurrentFileName
        {
            get => _currentFileName;
            set => SetProperty(ref _currentFileName, value);
        }
        private string _currentFileName = "";

        private int _processedCount;
        public int ProcessedCount
        {
            get => _processedCount;
            set => SetProperty(ref _processedCount, value);
        }

        private double _progress;
        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        /// <summary>
        /// Rebuilds the grid with one "Pending" row per selected file, with no duplicates counted
        /// yet. The work runs through Dispatcher.Invoke, so the collection bound to the view is
        /// only changed on the UI thread, whichever thread calls this.
        /// </summary>
        private void LoadSelectedFilesInGrid()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProcessedFiles.Clear();

                foreach (var file in _selectedFiles.Where(x => x.IsSelected))
                {
                    ProcessedFiles.Add(new ProcessedFileInfo
                    {
                        FileName = file.FileName,
                        DuplicateItems = 0,
                        Status = "Pending"
                    });
                }
            });
        }

        /// <summary>
        /// Grid rows; the worker finds a row by FileName and changes its Status, DuplicateItems and
        /// ItemCount only inside Dispatcher.Invoke calls.
        /// </summary>
        public ObservableCollection<ProcessedFileInfo> ProcessedFiles { get; set; } =
            new ObservableCollection<ProcessedFileInfo>();

        private string _status = "Processing...";
        /// <summary>
        /// Shared by StopCommand and the worker. It is created once and never replaced, so one view
        /// model instance runs a single pass; after Cancel, every later
        /// ThrowIfCancellationRequested throws.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Set by ProcessSingleFile when a file fails; the run then ends as "Failed".
        /// </summary>
        private bool _hasFailedFile;

        private bool _isProcessing = true;
        public bool IsProcessing
        {
            get => _isProcessing;
            set => SetProperty(ref _isProcessing, value);
        }

        private bool _isCompleted;
        public bool IsCompleted
        {
            get => _isCompleted;
            set => SetProperty(ref _isCompleted, value);
        }

        /// <summary>
        /// When false, IsWithinSelectedDateRange accepts every item without reading its date.
        /// </summary>
        private readonly bool _isDateFilterEnabled;
        /// <summary>
        /// When true, the predefined period in _predefinedTime is used and the custom ranges are
        /// ignored.
        /// </summary>
        private readonly bool _isPredefinedTimeActive;
        private readonly object PredefinedTimeValue;

        private readonly PredefinedTimeType _predefinedTime;
        public List<SummaryViewModel.DateRangeModel> DateRangeModels { get; }
        public bool IsSkipDuplicateItems { get; }
        public double SplitSize { get; }
        public string FolderName { get; }
        public bool IsGeneralCriteriaChecked { get; }

        /// <summary>
        /// Copies all chosen settings into fields, wires the three commands, fills the grid and
        /// starts the run. The task from StartRemoveProcessAsync is discarded rather than awaited,
        /// so that method turns its own failures into status text.
        /// </summary>
        public RemoverViewModel(
      List<OstPstFile> selectedFiles,
      ObservableCollection<SourceNode> nodes,
      string destinationPath,
      bool emptyDeletedItemsFolder,
      bool emptyJunkItemsFolder,
      bool isMailChecked,
      bool isCalendarChecked,
      bool isContactChecked,
      bool isTaskChecked,
      bool isNoteChecked,
      bool isJournalChecked,
      List<SummaryViewModel.DateRangeModel> dateRanges,
      bool skipDuplicateItems,
      DuplicateScope duplicateScope,
      bool isFileSizeChecked,
      double fileSizeValue,
      string fileSizeUnit,
      DuplicateAction duplicateAction,
      string duplicateFolderName,
      Dictionary<string, List<string>> selectedDuplicateFields,
      bool isGeneralCriteria,
      bool isBodyTextChecked,
      bool isSubjectChecked,
      bool isSenderEmailChecked,
      bool isSenderNameChecked,
      bool isReceiverNameChecked,
      bool isInternetHeaderChecked,
      bool isAttachmentFilesChecked,
      bool isDateTimeChecked,
      bool isDateFilterEnabled,
      bool isPredefinedTimeActive,
      PredefinedTimeType predefinedTimeValue)
        {
            _selectedFiles = selectedFiles;
            _nodes = nodes;
            DestinationPath = destinationPath;
            _emptyDeletedItemsFolder = emptyDeletedItemsFolder;
            _emptyJunkItemsFolder = emptyJunkItemsFolder;
            _isMailChecked = isMailChecked;
            _isCalendarChecked = isCalendarChecked;
            _isContactChecked = isContactChecked;
            _isTaskChecked = isTaskChecked;
            _isNoteChecked = isNoteChecked;
            _isJournalChecked = isJournalChecked;
            // Null ranges become an empty list, which IsWithinSelectedDateRange treats as no range
            // restriction.
            _dateRanges = dateRanges ?? new List<SummaryViewModel.DateRangeModel>();
            _skipDuplicateItems = skipDuplicateItems;
            _duplicateScope = duplicateScope;
            _isFileSizeChecked = isFileSizeChecked;
            _fileSizeValue = fileSizeValue;
            _fileSizeUnit = fileSizeUnit;
            _duplicateAction = duplicateAction;
            _duplicateFolderName = duplicateFolderName;
            // Null selection becomes an empty map, so the lookup in IsDuplicateFieldSelected never
            // dereferences null.
            _selectedDuplicateFields = selectedDuplicateFields ?? new Dictionary<string, List<string>>();
            _isGeneralCriteria = isGeneralCriteria;
            _isBodyTextChecked = isBodyTextChecked;
            _isSubjectChecked = isSubjectChecked;
            _isSenderEmailChecked = isSenderEmailChecked;
            _isSenderNameChecked = isSenderNameChecked;
            _isReceiverNameChecked = isReceiverNameChecked;
            _isInternetHeaderChecked = isInternetHeaderChecked;
            _isAttachmentFilesChecked = isAttachmentFilesChecked;
            _isDateTimeChecked = isDateTimeChecked;
            _isDateFilterEnabled = isDateFilterEnabled;
            _isPredefinedTimeActive = isPredefinedTimeActive;
            _predefinedTime = predefinedTimeValue;
            // Switches the main window back to the home page once the user confirms. It does not
            // call _cts.Cancel, so a running pass keeps going.
            HomeCommand = new RelayCommand((o) =>
            {
                var result = System.Windows.MessageBox.Show(
                    "Do you want to go back to Home?",
                    "BelraRa",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    MainViewModel.Instance.CurrentView = MainViewModel.Instance.HomePage;
                }
            });

            OpenDestinationPathCommand = new RelayCommand(OpenDestinationPath);

            // Only requests cancellation. The worker stops at its next token check, and the status
            // moves from "Stopping..." to "Stopped" in a catch or in SetStoppedState.
            StopCommand = new RelayCommand((o) =>
            {
                var result = System.Windows.MessageBox.Show(
                    "Are you sure you want to stop the process?",
                    "BelraRa",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    _cts.Cancel();
                    Status = "Stopping...";
                }
            });
            LoadSelectedFilesInGrid();
            // Started from the constructor, so processing begins as soon as this view model is
            // created.
            _ = StartRemoveProcessAsync();

        }

        /// <summary>
        /// Runs the licence check on the calling thread, then the whole file loop through Task.Run,
        /// and sets the final status. Success shows a message box; errors are logged and shown as
        /// "Failed".
        /// </summary>
        private async Task StartRemoveProcessAsync()
        {
            try
            {
                // Sets _toolVersion, which CanExportMoreInDemo reads during copying, so it has to
                // finish before the worker starts. A false result ends the run before any file is
                // opened.
                if (!ValidateLicense())
                {
                    IsProcessing = false;
                    IsCompleted = true;
                    Status = "License validation failed";
                    return;
                }
                IsProcessing = true;
                IsCompleted = false;
                Status = "Processing...";
                Progress = 0;

                // Moves the store reading and writing off the UI thread. The token given to
                // Task.Run only stops the delegate from starting if cancellation was already
                // requested.
                await Task.Run(() =>
                {
                    ProcessAllFiles();
                }, _cts.Token);

                // A stop has already set "Stopped" in ProcessAllFiles; no success state follows.
                if (IsCancelled()) return;
                // A file that failed partway ends the run in the catch below, as "Failed".
                if (_hasFailedFile) throw new InvalidOperationException("One or more files could not be processed.");

                // Marshals the final state to the UI thread so bound properties change there;
                // Progress is forced to 100 whatever count the loop reached.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Progress = 100;
                    Status = "Completed";
                    IsProcessing = false;
                    IsCompleted = true;
                });

                System.Windows.MessageBox.Show(
                    "Duplicate removal process completed successfully.",
                    "BelraRa",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (OperationCanceledException)
            {
                // Reached when the token was already cancelled as Task.Run started. Cancellation
                // during the work is caught inside ProcessAllFiles.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Status = "Stopped";
                    IsProcessing = false;
                    IsCompleted = true;
                });
            }
            catch (Exception ex)
            {
                // Errors rethrown by ProcessAllFiles, and a failed file, arrive here; only the
                // message text is logged before the status is set to "Failed".
                CLogger.GetObject().WriteLog(ex.Message);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Status = "Failed";
                    IsProcessing = false;
                    IsCompleted = true;
                });
            }
        }

        /// <summary>
        /// Walks the selected files in list order and hands each one to ProcessSingleFile.
        /// totalItems is computed once from the tree's item counts, and processedItems is passed by
        /// ref, so progress rises across the whole run rather than restarting for each file.
        /// </summary>
        private void ProcessAllFiles()
        {
            try
            {
                int totalItems = GetTotalSelectedItems();
                int processedItems = 0;

                foreach (var file in _selectedFiles.Where(x => x.IsSelected))
                {
                    // Per-file licence check against the file path. AlreadyExpired shows the
                    // returned message and ends the loop, so later files are not touched and
                    // earlier outputs remain.
                    LicenseApi.LicenseController objController = new LicenseApi.LicenseController(CToolDetails.ToolId, CToolDetails.ToolName);
                    String strMessage = "This version only allowed limited files";
                    var rtnStatus = objController.GetItemStatusOnAddItem(CToolDetails.ModuleId, CToolDetails.ModuleName, file.Path, ref strMessage);

                    if (rtnStatus == ItemStatus.AlreadyExpired)
                    {
                        System.Windows.MessageBox.Show(strMessage, CToolDetails.ToolTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                    }
                    _cts.Token.ThrowIfCancellationRequested();

                    // ✅ Reset duplicate checker for every PST
                    _fileDuplicateChecker.Clear();
                    // IsDuplicateItem reads these sets. ProcessSingleFile clears its own key
                    // collections separately, so no duplicate match carries from one file to the
                    // next.
                    _folderDuplicateCheckers.Clear();

                    // Row lookup by file name; null when no row matches, which is why every later
                    // grid update checks for null first.
                    var gridFile = ProcessedFiles
                        .FirstOrDefault(x => x.FileName == file.FileName);

                    // Cancel check before UI update
                    if (IsCancelled())
                    {
                        // Runs on the worker thread and returns without setting the row to
                        // "Processing" or opening the file.
                        SetStoppedState();
                        return;
                    }
                    // UI update safely on UI thread
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Cancel check inside UI thread
                        if (IsCancelled())
                        {
                            return;
                        }

                        CurrentFileName = file.FileName;

                        if (gridFile != null)
                        {
                            gridFile.Status = "Processing";
                        }
                    });

                    // ProcessSingleFile logs and swallows any error other than cancellation and
                    // marks the row "Failed", which the update below keeps; the loop goes on.
                    ProcessSingleFile(
                     file,
                       gridFile,
                       ref processedItems,
                       totalItems);

                    _cts.Token.ThrowIfCancellationRequested();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (gridFile != null && gridFile.Status != "Failed")
                        {
                            gridFile.Status = "Completed";
                        }
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation from any file ends the loop here; progress is reset to 0 and the
                // bound state is set on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Status = "Stopped";
                    IsProcessing = false;
                    IsCompleted = true;
                    Progress = 0;
                });
            }
            catch (Exception ex)
            {
                // Logged, then rethrown so StartRemoveProcessAsync shows "Failed".
                CLogger.GetObject().WriteLog(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Occurrences of each key among the filtered items of the current file, filled by
        /// BuildDuplicateKeyCounts. A count above 1 marks every occurrence as part of a duplicate
        /// group; for example, three identical mails give the key a count of 3.
        /// </summary>
        private readonly Dictionary<string, int> _duplicateKeyCounts =
          new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Copies one source file into one or more output parts. When duplicate handling is on, it
        /// first counts keys over the selected folders, then walks the same folders again, copying
        /// items and applying the duplicate action to grouped keys. Progress and grid counts are
        /// pushed to the UI after each item. Cancellation is rethrown; any other error is logged
        /// and ends this file only.
        /// </summary>
        private void ProcessSingleFile(OstPstFile file, ProcessedFileInfo gridFile, ref int processedItems, int totalItems)
        {
            try
            {
                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                // The source store is disposed by the using block. The output store is disposed by
                // hand because a size split replaces it partway through.
                using (PersonalStorage sourcePst =
                      PersonalStorage.FromFile(file.Path))
                {
                    _cts.Token.ThrowIfCancellationRequested();
                    // long.MaxValue stands for no limit, though the limit is only compared when
                    // _isFileSizeChecked is set.
                    long sizeLimitBytes = _isFileSizeChecked ? GetSizeLimitBytes() : long.MaxValue;
                    int outputPartNumber = 1;
                    string baseFileName = Path.GetFileNameWithoutExtension(file.FileName);
                    string outputPath = GetOutputPstPath(baseFileName, outputPartNumber);
                    PersonalStorage outputPst = PersonalStorage.Create(
                        outputPath,
                        FileFormatVersion.Unicode);
                    // The output file name without its extension is used as both root folder and
                    // store display name.
                    string pstDisplayName = Path.GetFileNameWithoutExtension(outputPath);
                    outputPst.RootFolder.ChangeDisplayName(pstDisplayName);
                    outputPst.Store.ChangeDisplayName(pstDisplayName);

                    try
                    {
                        // Full node paths of the selected folders that belong to this file,
                        // duplicates removed ignoring case.
                        List<string> selectedFolderPaths =
                            GetSelectedFolderPathsForPst(file.Path);
                        // Cleared per file so keep-one decisions and the grid's duplicate-group
                        // count start fresh for each file.
                        _exportedKeepOneKeys.Clear();
                        _countedOriginalDuplicateKeys.Clear();

                        // Counting is skipped only when skipping and general criteria are off and
                        // the action is keep-one deletion. In that case no key is looked up and
                        // every item that passes the filters is copied.
                        bool duplicateHandlingEnabled =
                            _skipDuplicateItems || _isGeneralCriteria || _duplicateAction != DuplicateAction.DeleteDuplicateKeepOne;

                        if (duplicateHandlingEnabled)
                        {
                            _cts.Token.ThrowIfCancellationRequested();
                            // The counting pass must finish before copying starts: whether the
                            // first of three identical items is a duplicate depends on the two
                            // that follow it, so the counts have to cover the whole file first.
                            BuildDuplicateKeyCounts(sourcePst, selectedFolderPaths, file.Path);
                            _cts.Token.ThrowIfCancellationRequested();
                        }

                        foreach (string selectedFolderPath in selectedFolderPaths)
                        {
                            // Counts items written for this folder, including duplicates written
                            // elsewhere, and feeds the 20-item trial limit. It resets for each
                            // folder and does not reset at a size split.
                            int exportedInThisFolder = 0;
                            // The same licence check as in ProcessAllFiles, repeated for each
                            // folder. A break here ends the folder loop, and the finally block
                            // still closes the current output part.
                            LicenseApi.LicenseController objController = new LicenseApi.LicenseController(CToolDetails.ToolId, CToolDetails.ToolName);
                            String strMessage = "This version only allowed limited files";
                            var rtnStatus = objController.GetItemStatusOnAddItem(CToolDetails.ModuleId, CToolDetails.ModuleName, file.Path, ref strMessage);

                            if (rtnStatus == ItemStatus.AlreadyExpired)
                            {
                                System.Windows.MessageBox.Show(strMessage, CToolDetails.ToolTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                                break;
                            }
                            _cts.Token.ThrowIfCancellationRequested();
                            // Strips the file path prefix from the node path: a node path of the
                            // file path followed by "\Inbox\Old" gives "Inbox\Old".
                            string relativePath = selectedFolderPath.Substring(file.Path.Length).TrimStart('\\');

                            // Deleted and junk folders chosen for emptying are left out of the
                            // output entirely, along with their subfolders.
                            if (ShouldEmptyFolder(relativePath)) continue;
                            _cts.Token.ThrowIfCancellationRequested();
                            FolderInfo sourceFolder = GetFolderByPath(sourcePst.RootFolder, relativePath);
                            _cts.Token.ThrowIfCancellationRequested();
                            // A path that no longer resolves in the source store is skipped rather
                            // than treated as an error.
                            if (sourceFolder == null) continue;
                            _cts.Token.ThrowIfCancellationRequested();
                            // Creates the same relative path under the output root and gives it a
                            // container class, so items land in a folder of matching type.
                            FolderInfo currentTargetFolder =
                                GetOrCreateOutputFolder(outputPst.RootFolder, relativePath);

                            ApplyFolderContainerClass(sourceFolder, currentTargetFolder);
                            _cts.Token.ThrowIfCancellationRequested();
                            foreach (MapiMessage msg in sourceFolder.EnumerateMapiMessages())
                            {
                                _cts.Token.ThrowIfCancellationRequested();
                                // Trial mode stops reading this folder after 20 written items; a
                                // registered licence never stops here.
                                if (!CanExportMoreInDemo(exportedInThisFolder)) { break; }
                                if (_toolVersion == ToolVersion.Demo && exportedInThisFolder >= 20)
                                    break;

                                // Type filter: only item types ticked on the options screen go on;
                                // unknown types are dropped.
                                if (!ShouldApplyAttachmentAction(msg))
                                    continue;

                                // Uses the same date filter as the counting pass, so the counts
                                // describe exactly the items considered here.
                                if (!IsWithinSelectedDateRange(msg))
                                    continue;

                                // An empty key means no criterion applied, and such an item is
                                // always copied as a normal item.
                                string duplicateKey = GetDuplicateKey(msg);

                                // This prefix must match the one built in BuildDuplicateKeyCounts
                                // exactly, otherwise the count lookup below misses, e.g.
                                // "inbox|mail|subject:hi".
                                if (_duplicateScope == DuplicateScope.WithinFolder &&
                                    !string.IsNullOrWhiteSpace(duplicateKey))
                                {
                                    duplicateKey =
                                        relativePath.ToLowerInvariant() + "|" + duplicateKey;
                                }
                                // Only keys seen more than once in the counting pass enter this
                                // branch; an item with a unique key skips it and is copied
                                // normally below.
                                if (duplicateHandlingEnabled &&
                                    !string.IsNullOrWhiteSpace(duplicateKey) &&
                                    _duplicateKeyCounts.TryGetValue(duplicateKey, out int duplicateCount) &&
                                    duplicateCount > 1)
                                {
                                    // Marks the group so the grid's DuplicateItems goes up once
                                    // per key, not once per copy; three identical mails add 1.
                                    bool alreadyCounted =
                                        _countedOriginalDuplicateKeys.Contains(duplicateKey);

                                    if (!alreadyCounted)
                                    {
                                        _countedOriginalDuplicateKeys.Add(duplicateKey);
                                    }

                                    if (!alreadyCounted)
                                    {
                                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            if (gridFile != null) gridFile.DuplicateItems++;
                                        });
                                    }

                                    bool shouldExportDuplicate;

                                    // Every action except keep-one deletion is delegated to
                                    // HandleDuplicateItem, which may already have written the item
                                    // to another folder.
                                    if (_duplicateAction != DuplicateAction.DeleteDuplicateKeepOne)
                                    {
                                        // Checked before HandleDuplicateItem so a duplicate
                                        // written to Deleted Items or the chosen folder also
                                        // counts against the trial limit.
                                        if (!CanExportMoreInDemo(exportedInThisFolder))
                                            break;

                                        shouldExportDuplicate = HandleDuplicateItem(
                                            outputPst,
                                            msg,
                                            duplicateKey,
                                            currentTargetFolder,
                                            out bool itemExported);

                                        // Only items that HandleDuplicateItem actually wrote count
                                        // toward the per-folder trial limit.
                                        if (itemExported)
                                            exportedInThisFolder++;
                                    }
                                    else if (_exportedKeepOneKeys.Contains(duplicateKey))
                                    {
                                        // Keep-one deletion: this key's first copy was already
                                        // written, so this copy is dropped.
                                        shouldExportDuplicate = false;
                                    }
                                    else
                                    {
                                        // The first copy of the group is remembered and falls
                                        // through to the normal copy below.
                                        _exportedKeepOneKeys.Add(duplicateKey);
                                        shouldExportDuplicate = true;
                                    }

                                    if (!shouldExportDuplicate)
                                    {
                                        // Dropped items and items written elsewhere still advance
                                        // progress, so the bar can reach the full tree count.
                                        processedItems++;

                                        double duplicateProgress =
                                            totalItems > 0
                                                ? (processedItems * 100.0) / totalItems
                                                : 0;

                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            Progress = duplicateProgress;
                                        });

                                        continue;
                                    }
                                }
                                // Cancel before adding item
                                _cts.Token.ThrowIfCancellationRequested();

                                // The normal copy into the mirrored target folder, used for unique
                                // items and for kept first copies.
                                currentTargetFolder.AddMessage(msg);
                                // Cancel after adding item
                                _cts.Token.ThrowIfCancellationRequested();
                                exportedInThisFolder++;
                                processedItems++;

                                // Worked example: 250 processed out of 1000 selected gives 25.
                                // When the tree reports 0 items, progress stays 0 instead of
                                // dividing by zero.
                                double currentProgress =
                                       totalItems > 0
                                           ? (processedItems * 100.0) / totalItems
                                           : 0;

                                // Both the row's item count and the overall progress are updated
                                // on the UI thread after each written item.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (gridFile != null)
                                        gridFile.ItemCount++;

                                    Progress = currentProgress;
                                });

                                // Checked after each written item, so a part is only closed once
                                // its file length on disk has reached the limit.
                                if (_isFileSizeChecked &&
                                    IsOutputPstLimitReached(outputPath, sizeLimitBytes))
                                {
                                    _cts.Token.ThrowIfCancellationRequested();
                                    // close current output part
                                    outputPst.Dispose();

                                    // create next output pst
                                    outputPartNumber++;
                                    // The timestamp is taken again for every part, so parts of one
                                    // file can carry different timestamps.
                                    outputPath = GetOutputPstPath(baseFileName, outputPartNumber);

                                    outputPst = PersonalStorage.Create(
                                        outputPath,
                                        FileFormatVersion.Unicode);

                                    // Show PST filename as root folder name in Outlook
                                    string nextPstDisplayName =
                                        Path.GetFileNameWithoutExtension(outputPath);

                                    outputPst.RootFolder.ChangeDisplayName(nextPstDisplayName);

                                    // recreate/get current folder in new pst
                                    currentTargetFolder =
                                        GetOrCreateOutputFolder(outputPst.RootFolder, relativePath);

                                    ApplyFolderContainerClass(
                                        sourceFolder,
                                        currentTargetFolder);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Closes whichever part is current; parts closed at a split were already
                        // disposed in the split block.
                        outputPst.Dispose();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown untouched so ProcessAllFiles ends the whole run instead of moving to
                // the next file.
                throw;
            }
            catch (Exception ex)
            {
                // Logs the file path with the full exception and marks the file failed; output
                // written so far stays on disk, and the caller goes on to the next file.
                CLogger.GetObject().WriteLog("ProcessSingleFile : " + file.Path + "\r\n" + ex);
                _hasFailedFile = true;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (gridFile != null) gridFile.Status = "Failed";
                });
            }
        }

        /// <summary>
        /// Builds "&lt;base&gt;_Removed_&lt;dd-MM-yyyy-HH-mm-ss&gt;.pst" in the destination folder,
        /// adding "_Part&lt;N&gt;" before the extension when size splitting is on, e.g.
        /// "Archive_Removed_&lt;timestamp&gt;_Part2.pst".
        /// </summary>
        private string GetOutputPstPath(string baseFileName, int partNumber)
        {
            string timestamp =
                DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss");

            string outputPstName;

            if (_isFileSizeChecked)
            {
                outputPstName =
                    $"{baseFileName}_Removed_{timestamp}_Part{partNumber}.pst";
            }
            else
            {
                outputPstName =
                    $"{baseFileName}_Removed_{timestamp}.pst";
            }

            return Path.Combine(
                DestinationPath,
                outputPstName);
        }
        /// <summary>
        /// Compares the output file's current length on disk with the limit. It answers false for a
        /// blank path, a missing file or any IO error, so copying continues in the same part in
        /// those cases.
        /// </summary>
        private bool IsOutputPstLimitReached(
            string outputPath,
            long splitLimitBytes)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(outputPath))
                {
                    return false;
                }

                if (!File.Exists(outputPath))
                {
                    return false;
                }

                var outputInfo = new FileInfo(outputPath);

                return outputInfo.Length >= splitLimitBytes;
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Sums the item counts of selected folders over every root node in the tree; on error it
        /// logs and returns 0, which keeps progress at 0.
        /// </summary>
        private int GetTotalSelectedItems()
        {
            try
            {
                int total = 0;

                foreach (var rootNode in _nodes)
                {
                    total += CountItems(rootNode);
                }

                return total;
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Adds a node's ItemCount only when it is selected and has a folder path, then recurses
        /// into all children whether or not the parent is selected, so a selected folder under an
        /// unselected parent still counts.
        /// </summary>
        private int CountItems(SourceNode node)
        {
            int count = 0;

            // Only count selected folder
            if (!string.IsNullOrWhiteSpace(node.FolderPath)
                && node.IsSelected)
            {
                count += node.ItemCount;
            }

            foreach (var child in node.Children)
            {
                count += CountItems(child);
            }

            return count;
        }

        /// <summary>
        /// Opens the destination folder in the system shell, creating it first when missing. A
        /// blank path or a failure only shows a message; failures are also logged.
        /// </summary>
        private void OpenDestinationPath(object obj)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(DestinationPath))
                {
                    System.Windows.MessageBox.Show(
                        "Destination path is empty.",
                        "BelraRa",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                // UseShellExecute is set because the file name is a folder path, which has to be
                // opened through the shell rather than started as a program.
                Process.Start(new ProcessStartInfo
                {
                    FileName = DestinationPath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
                System.Windows.MessageBox.Show(
                    "Unable to open destination path.",
                    "BelraRa",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Collects the selected folders of one file across the whole tree and removes repeats
        /// ignoring case, so the same folder is never copied twice.
        /// </summary>
        private List<string> GetSelectedFolderPathsForPst(string pstPath)
        {
            var list = new List<string>();

            foreach (var rootNode in _nodes)
            {
                CollectSelectedFolders(rootNode, pstPath, list);
            }

            return list.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Matches by path prefix: a node belongs to the file when its FolderPath starts with the
        /// file path ignoring case, and only selected nodes are added.
        /// </summary>
        private void CollectSelectedFolders(SourceNode node, string pstPath, List<string> result)
        {
            if (!string.IsNullOrWhiteSpace(node.FolderPath) &&
                node.FolderPath.StartsWith(pstPath, StringComparison.OrdinalIgnoreCase) && node.IsSelected)
            {
                result.Add(node.FolderPath);
            }

            foreach (var child in node.Children)
            {
                CollectSelectedFolders(child, pstPath, result);
            }
        }

        /// <summary>
        /// Walks the source store one path segment at a time and returns null as soon as a segment
        /// is missing. An empty relative path returns the root folder itself.
        /// </summary>
        private FolderInfo GetFolderByPath(FolderInfo rootFolder, string relativePath)
        {
            FolderInfo currentFolder = rootFolder;
            string[] parts = relativePath.Split('\\', StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                currentFolder = currentFolder.GetSubFolder(part);

                if (currentFolder == null)
                    return null;
            }

            return currentFolder;
        }
        /// <summary>
        /// Walks the output path segment by segment, reusing a subfolder whose trimmed display name
        /// matches ignoring case and creating it otherwise. Blank segments are skipped, so "Inbox\\
        /// \Old" resolves like "Inbox\Old".
        /// </summary>
        private FolderInfo GetOrCreateOutputFolder(FolderInfo rootFolder, string relativePath)
        {
            FolderInfo currentFolder = rootFolder;
            string[] parts = relativePath.Split('\\', StringSplitOptions.RemoveEmptyEntries);

            foreach (string rawPart in parts)
            {
                string part = rawPart.Trim();

                if (string.IsNullOrWhiteSpace(part))
                    continue;

                FolderInfo existingFolder = null;

                foreach (FolderInfo subFolder in currentFolder.GetSubFolders())
                {
                    if (string.Equals(subFolder.DisplayName?.Trim(), part, StringComparison.OrdinalIgnoreCase))
                    {
                        existingFolder = subFolder;
                        break;
                    }
                }

                if (existingFolder != null)
                {
                    currentFolder = existingFolder;
                    continue;
                }

                try
                {
                    // If AddSubFolder throws InvalidOperationException, the subfolders are
                    // searched again for a matching name; the exception is rethrown only when that
                    // search also finds nothing.
                    currentFolder = currentFolder.AddSubFolder(part);
                }
                catch (InvalidOperationException)
                {
                    currentFolder =
                        currentFolder.GetSubFolders().FirstOrDefault(x => string.Equals(x.DisplayName?.Trim(), part, StringComparison.OrdinalIgnoreCase));

                    if (currentFolder == null)
                        throw;
                }
            }

            return currentFolder;
        }
        /// <summary>
        /// Compares the relative path, trimmed and lower-cased, against fixed deleted and junk
        /// folder names, matching the folder itself or anything beneath it. With the deleted flag
        /// set, "Deleted Items\Old" returns true, while "Deleted Items Old" does not match.
        /// </summary>
        private bool ShouldEmptyFolder(string relativePath)
        {
            string normalizedPath = relativePath.Trim().ToLowerInvariant();

            if (_emptyDeletedItemsFolder)
            {
                if (normalizedPath == "deleted items" ||
                    normalizedPath.StartsWith(@"deleted items\") ||
                    normalizedPath == "deleted" ||
                    normalizedPath.StartsWith(@"deleted\"))
                {
                    return true;
                }
            }

            if (_emptyJunkItemsFolder)
            {
                if (normalizedPath == "junk email" ||
                    normalizedPath.StartsWith(@"junk email\") ||
                    normalizedPath == "junk items" ||
                    normalizedPath.StartsWith(@"junk items\") ||
                    normalizedPath == "junk" ||
                    normalizedPath.StartsWith(@"junk\"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Despite its name, this is the item-type filter: it returns the checkbox for the item's
        /// type. Types outside the six listed return false and are neither counted nor copied.
        /// </summary>
        private bool ShouldApplyAttachmentAction(MapiMessage msg)
        {
            switch (msg.SupportedType)
            {
                case MapiItemType.Message:
                    return _isMailChecked;

                case MapiItemType.Calendar:
                    return _isCalendarChecked;

                case MapiItemType.Contact:
                    return _isContactChecked;

                case MapiItemType.Task:
                    return _isTaskChecked;

                case MapiItemType.Note:
                    return _isNoteChecked;

                case MapiItemType.Journal:
                    return _isJournalChecked;

                default:
                    return false;
            }
        }
        /// <summary>
        /// With the filter off, every item passes. A predefined period sets only a lower bound
        /// relative to now; otherwise the item passes when its date falls inside any custom range,
        /// and an empty range list accepts everything.
        /// </summary>
        private bool IsWithinSelectedDateRange(MapiMessage msg)
        {
            // If Date Time criteria is not selected, include item directly
            if (!_isDateFilterEnabled)
            {
                return true;
            }

            // Can be DateTime.MinValue when the item has no usable date; such an item passes only
            // AllTime, an unknown period, an empty range list or a range starting at MinValue.
            DateTime itemDate = GetItemDate(msg);

            // Predefined time takes priority
            if (_isPredefinedTimeActive)
            {
                DateTime fromDate;

                // Each period is counted back from the local current time; for example, Month1 on
                // the 31st of March yields the last day of February at the same time of day.
                switch (_predefinedTime)
                {
                    case PredefinedTimeType.AllTime:
                        fromDate = DateTime.MinValue;
                        break;

                    case PredefinedTimeType.Week1:
                        fromDate = DateTime.Now.AddDays(-7);
                        break;

                    case PredefinedTimeType.Week2:
                        fromDate = DateTime.Now.AddDays(-14);
                        break;

                    case PredefinedTimeType.Week3:
                        fromDate = DateTime.Now.AddDays(-21);
                        break;

                    case PredefinedTimeType.Month1:
                        fromDate = DateTime.Now.AddMonths(-1);
                        break;

                    case PredefinedTimeType.Month3:
                        fromDate = DateTime.Now.AddMonths(-3);
                        break;

                    case PredefinedTimeType.Month6:
                        fromDate = DateTime.Now.AddMonths(-6);
                        break;

                    case PredefinedTimeType.Month9:
                        fromDate = DateTime.Now.AddMonths(-9);
                        break;

                    case PredefinedTimeType.Year1:
                        fromDate = DateTime.Now.AddYears(-1);
                        break;

                    case PredefinedTimeType.Year2:
                        fromDate = DateTime.Now.AddYears(-2);
                        break;

                    default:
                        fromDate = DateTime.MinValue;
                        break;
                }

                return itemDate >= fromDate;
            }

            // Custom Date Range selected via Date Time popup
            if (_dateRanges == null || _dateRanges.Count == 0)
            {
                return true;
            }

            foreach (var range in _dateRanges)
            {
                DateTime rangeStart = range.StartDate.Date;

                // Makes the end date inclusive: a range ending on the 10th accepts items up to
                // 23:59:59.9999999 on the 10th.
                DateTime rangeEnd =
                    range.EndDate.Date.AddDays(1).AddTicks(-1);

                if (itemDate >= rangeStart && itemDate <= rangeEnd)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Picks the date used for filtering and for date key fields. Mail, contacts and notes use
        /// delivery time, then submit time; calendar, task and journal items are converted to their
        /// typed form and use start, then end or due, then creation time. A failed conversion or
        /// any error falls back to the mail dates.
        /// </summary>
        private DateTime GetItemDate(MapiMessage msg)
        {
            if (msg == null)
            {
                return DateTime.MinValue;
            }

            try
            {
                switch (msg.SupportedType)
                {
                    case MapiItemType.Message:
                        return GetValidDate(
                            msg.DeliveryTime,
                            msg.ClientSubmitTime);

                    case MapiItemType.Calendar:
                        {
                            // A null result here falls through to the mail-date fallback at the
                            // end of the method.
                            var calendar =
                                msg.ToMapiMessageItem() as MapiCalendar;

                            if (calendar != null)
                            {
                                return GetValidDate(
                                    calendar.StartDate,
                                    calendar.EndDate,
                                    calendar.Properties[MapiPropertyTag.PR_CREATION_TIME]
                                        ?.GetDateTime() ??
                                    DateTime.MinValue);
                            }

                            break;
                        }

                    case MapiItemType.Task:
                        {
                            var task =
                                msg.ToMapiMessageItem() as MapiTask;

                            if (task != null)
                            {
                                return GetValidDate(
                                    task.StartDate,
                                    task.DueDate,
                                    task.Properties[MapiPropertyTag.PR_CREATION_TIME]
                                        ?.GetDateTime() ??
                                    DateTime.MinValue);
                            }

                            break;
                        }

                    case MapiItemType.Journal:
                        {
                            var journal =
                                msg.ToMapiMessageItem() as MapiJournal;

                            if (journal != null)
                            {
                                return GetValidDate(
                                    journal.StartTime,
                                    journal.EndTime,
                                    journal.Properties[MapiPropertyTag.PR_CREATION_TIME]
                                        ?.GetDateTime() ??
                                    DateTime.MinValue);
                            }

                            break;
                        }

                    case MapiItemType.Contact:
                    case MapiItemType.Note:
                        return GetValidDate(
                            msg.DeliveryTime,
                            msg.ClientSubmitTime);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the method still returns the mail-date fallback.
                CLogger.GetObject().WriteLog(ex.Message);
            }

            return GetValidDate(
                msg.DeliveryTime,
                msg.ClientSubmitTime);
        }
        /// <summary>
        /// Returns the first date that is neither MinValue nor MaxValue. For a calendar item with
        /// no start but a valid end, the end date is returned; when all candidates are unset, the
        /// result is MinValue.
        /// </summary>
        private DateTime GetValidDate(params DateTime[] dates)
        {
            foreach (DateTime date in dates)
            {
                if (date != DateTime.MinValue &&
                    date != DateTime.MaxValue)
                {
                    return date;
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Builds the comparison key for one item: a type tag followed by "FIELD:value" parts for
        /// every selected criterion, joined by "|" and lower-cased. A selected field with no value
        /// still adds "FIELD:", so two items both lacking it match on that field. When only the tag
        /// is present, the result is empty, so the item is never counted as a duplicate.
        /// </summary>
        private string GetDuplicateKey(MapiMessage msg)
        {
            if (msg == null) return "";

            List<string> parts = new List<string>();

            // ✅ COMMON CHECKBOX CONTROLLED FIELDS

            if (_isGeneralCriteria)
            {
                // The "GENERAL" tag keeps these keys apart from per-type keys, and the same fields
                // are read for every item type.
                parts.Add("GENERAL");

                AddIfChecked(parts, "BODY", msg.Body, _isBodyTextChecked);

                AddIfChecked(parts, "SUBJECT", msg.Subject, _isSubjectChecked);

                AddIfChecked(parts, "SENDER_EMAIL", msg.SenderEmailAddress, _isSenderEmailChecked);

                AddIfChecked(parts, "SENDER_NAME", msg.SenderName, _isSenderNameChecked);

                // Falls back to the "To" header when the display list is blank, so mails stored
                // either way can still match.
                string to = !string.IsNullOrWhiteSpace(msg.DisplayTo) ? msg.DisplayTo : msg.Headers?["To"];
                AddIfChecked(parts, "RECEIVER", to, _isReceiverNameChecked);
                string header =
                msg.Headers?.ToString() ?? "";

                AddIfChecked(parts, "HEADER", header, _isInternetHeaderChecked);
                // Only the number of attachments is compared, not their names or content: two
                // mails with two different attachments each both give "attachment:2".
                AddIfChecked(parts, "ATTACHMENT", msg.Attachments?.Count.ToString() ?? "0", _isAttachmentFilesChecked);
                // Uses the type-aware date from GetItemDate formatted to seconds, so items
                // differing only in milliseconds match.
                AddIfChecked(parts, "DATE", FormatDate(GetItemDate(msg)), _isDateTimeChecked);

                // Only the tag was added, meaning no checkbox was ticked.
                if (parts.Count == 1)
                {
                    return "";
                }

                return string.Join("|", parts).Trim().ToLowerInvariant();
            }

            // Per-type keys read the fields listed for the item's category in
            // _selectedDuplicateFields; each category tag keeps keys of different types from ever
            // matching.
            switch (msg.SupportedType)
            {
                case MapiItemType.Message:

                    parts.Add("MAIL");

                    AddIfChecked(
                        parts,
                        "SUBJECT",
                        msg.Subject,
                        IsDuplicateFieldSelected("Mail", "Subject"));

                    AddIfChecked(
                        parts,
                        "BODY",
                        msg.Body,
                        IsDuplicateFieldSelected("Mail", "Mail Body"));

                    AddIfChecked(
                        parts,
                        "TO",
                        msg.DisplayTo,
                        IsDuplicateFieldSelected("Mail", "To"));

                    AddIfChecked(
                        parts,
                        "FROM",
                        msg.SenderEmailAddress,
                        IsDuplicateFieldSelected("Mail", "From"));

                    AddIfChecked(
                        parts,
                        "CC",
                        msg.DisplayCc,
                        IsDuplicateFieldSelected("Mail", "CC"));

                    AddIfChecked(
                        parts,
                        "BCC",
                        msg.DisplayBcc,
                        IsDuplicateFieldSelected("Mail", "BCC"));

                    AddIfChecked(
                        parts,
                        "ATTACHMENT",
                        msg.Attachments?.Count.ToString() ?? "0",
                        IsDuplicateFieldSelected("Mail", "Attachment"));

                    AddIfChecked(
                        parts,
                        "SENDER_NAME",
                        msg.SenderName,
                        IsDuplicateFieldSelected("Mail", "Sender Name"));

                    AddIfChecked(
                        parts,
                        "INTERNET_MESSAGE_ID",
                        msg.InternetMessageId,
                        IsDuplicateFieldSelected("Mail", "Internet Message ID"));

                    AddIfChecked(
                        parts,
                        "SENT_DATE",
                        FormatDate(msg.DeliveryTime),
                        IsDuplicateFieldSelected("Mail", "Sent Date"));

                    // Uses the same fallback as the general receiver field, so selecting both "To"
                    // and this field can add the display list twice under different labels.
                    string recipientName = !string.IsNullOrWhiteSpace(msg.DisplayTo)
                      ? msg.DisplayTo
                      : msg.Headers?["To"];

                    AddIfChecked(
                      parts,
        "RECIPIENT_NAME",
               recipientName,
             IsDuplicateFieldSelected("Mail", "Recepient Name"));

                    AddIfChecked(
                       parts,
                       "SENDER_EMAIL",
                       msg.SenderEmailAddress,
                       IsDuplicateFieldSelected("Mail", "Sender Email"));

                    string transportHeader =
      msg.Headers?.ToString() ?? "";

                    AddIfChecked(
                        parts,
                        "TRANSPORT_HEADER",
                        transportHeader,
                        IsDuplicateFieldSelected(
                            "Mail",
                            "Transport Msg Header"));

                    AddIfChecked(
                    parts,
                     "BILLING",
                     msg.Headers?["BillingInformation"],
                     IsDuplicateFieldSelected("Mail", "Billing Information"));

                    break;

                case MapiItemType.Contact:

                    parts.Add("CONTACT");

                    // The conversion can return null; each contact field then goes through
                    // AddIfChecked as null and becomes an empty value.
                    var contact =
                     msg.ToMapiMessageItem() as MapiContact;

                    // Full Name
                    AddIfChecked(
                        parts,
                        "FULL_NAME",
                        contact?.NameInfo?.DisplayName,
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Full Name"));

                    // Email Address
                    AddIfChecked(
                        parts,
                        "EMAIL",
                        contact?.ElectronicAddresses?
                        .Email1?.EmailAddress,
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Email Address"));

                    // Mobile Number
                    AddIfChecked(
                        parts,
                        "MOBILE",
                        contact?.Telephones?
                        .MobileTelephoneNumber,
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Mobile Number"));

                    // Job Title
                    AddIfChecked(
                        parts,
                        "JOB_TITLE",
                        contact?.ProfessionalInfo?.Title,
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Job Title"));

                    // Categories
                    string contactCategories =
                        contact?.Categories == null
                        ? ""
                        : string.Join(
                            ";",
                            contact.Categories);

                    AddIfChecked(
                        parts,
                        "CATEGORIES",
                        contactCategories,
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Categories"));

                    // Company
                    AddIfChecked(
                        parts,
                        "COMPANY",
                        contact?.ProfessionalInfo?.CompanyName,
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Company"));

                    // Birthday
                    DateTime contactBirthday =
                  contact?.Properties[MapiPropertyTag.PR_BIRTHDAY]
                      ?.GetDateTime()
                  ?? DateTime.MinValue;

                    // A missing birthday stays MinValue, which FormatDate turns into an empty
                    // value.
                    AddIfChecked(
                        parts,
                        "BIRTHDAY",
                        FormatDate(contactBirthday),
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Birthday"));

                    // Home Phone Number
                    AddIfChecked(
                        parts,
                        "HOME_PHONE",
                        msg.Headers?["HomeTelephoneNumber"],
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Home Phone Number"));

                    // Business Fax Number
                    AddIfChecked(
                    parts,
                     "BUSINESS_FAX",
                     msg.Headers?["BusinessFaxNumber"],
                     IsDuplicateFieldSelected(
                            "Contact",
                            "Business Fax Number"));

                    //Business Information
                    AddIfChecked(
                        parts,
                        "BILLING",
                        msg.Headers?["BillingInformation"],
                        IsDuplicateFieldSelected(
                            "Contact",
                            "Billing Information"));

                    AddIfChecked(
                        parts,
                        "SUBJECT",
                        msg.Subject,
                     IsDuplicateFieldSelected(
                         "Contact",
                            "Subject"));

                    AddIfChecked(
                       parts,
                       "BUSINESS_ADDRESS",
                       msg.Headers?["BusinessAddress"],
                       IsDuplicateFieldSelected(
                            "Contact",
                            "Business Address"));

                    AddIfChecked(
                      parts,
                      "BUSINESS_PHONE",
                      msg.Headers?["BusinessTelephoneNumber"],
                      IsDuplicateFieldSelected(
                            "Contact",
                            "Business Phone"));

                    AddIfChecked(
                       parts,
                       "LOCATION",
                       msg.Headers?["Location"],
                       IsDuplicateFieldSelected(
                            "Contact",
                            "Location"));

                    break;

                case MapiItemType.Calendar:

                    parts.Add("CALENDAR");

                    AddIfChecked(
                        parts,
                        "SUBJECT",
                        msg.Subject,
                        IsDuplicateFieldSelected("Calendar", "Subject"));

                    // Start Date
                    AddIfChecked(
                        parts,
                        "START_DATE",
                        FormatDate(GetItemDate(msg)),
                        IsDuplicateFieldSelected("Calendar", "Start Date"));

                    // End Date
                    MapiCalendar calendar =
                        msg.ToMapiMessageItem() as MapiCalendar;

                    // The end date is read from the typed calendar item, while the start date
                    // above comes from GetItemDate.
                    AddIfChecked(
                        parts,
                        "END_DATE",
                        calendar == null
                        ? ""
                        : FormatDate(calendar.EndDate),
                        IsDuplicateFieldSelected("Calendar", "End Date"));

                    AddIfChecked(
                     parts,
                     "ATTACHMENT",
                      msg.Attachments?.Count.ToString() ?? "0",
                        IsDuplicateFieldSelected("Calendar", "Attachment"));

                    string calendarCategories =
                        calendar?.Categories == null
                        ? ""
                        : string.Join(";", calendar.Categories);

                    AddIfChecked(
                        parts,
                        "CATEGORIES",
                        calendarCategories,
                         IsDuplicateFieldSelected("Calendar", "Categories"));

                    AddIfChecked(
                        parts,
                        "TO",
                        msg.DisplayTo,
                        IsDuplicateFieldSelected("Calendar", "To"));

                    AddIfChecked(
                        parts,
                        "CC",
                        msg.DisplayCc,
                        IsDuplicateFieldSelected("Calendar", "CC"));

                    AddIfChecked(
                        parts,
                        "BCC",
                        msg.DisplayBcc,
                        IsDuplicateFieldSelected("Calendar", "BCC"));

                    AddIfChecked(
                        parts,
                        "FROM",
                        msg.SenderEmailAddress,
                        IsDuplicateFieldSelected("Calendar", "From"));

                    AddIfChecked(
                      parts,
                     "LOCATION",
                     msg.Headers?["Location"],
                     IsDuplicateFieldSelected(
                        "Calendar",
                      "Location"));

                    AddIfChecked(
                        parts, 
                        "BILLING",
                        msg.Headers?["BillingInformation"],
                        IsDuplicateFieldSelected("Calendar",
                        "Billing Information"));

                    AddIfChecked(
                        parts,
                        "CREATION_TIME",
                        msg.Headers?["CreationTime"],
                        IsDuplicateFieldSelected(
                            "Calendar",
                            "Creation Time"));

                    AddIfChecked(
                        parts,
                        "COMPANIES",
                        msg.Headers?["Companies"],
                        IsDuplicateFieldSelected(
                            "Calendar",
                            "Companies"));

                    AddIfChecked(
                        parts,
                        "LAST_MODIFICATION_TIME",
                        msg.Headers?["LastModificationTime"],
                        IsDuplicateFieldSelected(
                            "Calendar",
                            "Last Modification Time"));

                    break;

                case MapiItemType.Task:

                    parts.Add("TASK");

                    // Get MapiTask object
                    MapiTask task =
                        msg.ToMapiMessageItem() as MapiTask;

                    // Subject
                    AddIfChecked(
                        parts,
                        "SUBJECT",
                        msg.Subject,
                        IsDuplicateFieldSelected("Task", "Subject"));

                    // Start Date
                    if (IsDuplicateFieldSelected("Task", "Start Date"))
                    {
                        // Unlike AddIfChecked, a task start with no valid date adds nothing, so
                        // the key then lacks a START part altogether.
                        DateTime startDate = GetItemDate(msg);

                        if (startDate != DateTime.MinValue)
                        {
                            parts.Add(
                                "START:" +
                                startDate.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                    }

                    // Body
                    AddIfChecked(
                        parts,
                        "BODY",
                        msg.Body,
                        IsDuplicateFieldSelected("Task", "Body"));

                    // Due Date

                    if (IsDuplicateFieldSelected("Task", "Due Date") &&
                        task != null &&
                        task.DueDate != DateTime.MinValue)
                    {
                        // The due date is added only when the typed task exists and has a date, so
                        // two tasks without a due date still compare equal on this field.
                        parts.Add(
                            "DUE:" +
                            task.DueDate.ToString("yyyy-MM-dd HH:mm:ss"));
                    }

                    // Categories
                    string taskCategories =
                        task?.Categories == null
                        ? ""
                        : string.Join(";", task.Categories);

                    AddIfChecked(
                        parts,
                        "CATEGORIES",
                        taskCategories,
                        IsDuplicateFieldSelected("Task", "Categories"));

                    // Companies
                    AddIfChecked(
                        parts,
                        "COMPANIES",
                        msg.Headers?["Companies"],
                        IsDuplicateFieldSelected("Task", "Companies"));

                    // Status

                    AddIfChecked(
                    parts,
                     "STATUS",
                     task != null ? task.Status.ToString() : null,
                        IsDuplicateFieldSelected("Task", "Status"));

                    AddIfChecked(
                        parts,
                        "ATTACHMENT",
                        msg.Attachments?.Count.ToString() ?? "0",
                        IsDuplicateFieldSelected("Task", "Attachment"));

                    AddIfChecked(
                     parts,
                     "ACTUAL_WORK",
                     msg.Headers?["ActualWork"],
                     IsDuplicateFieldSelected(
                         "Task",
                        "Actual Work"));

                    AddIfChecked(
                        parts,
                     "CONVERSION_INDEX",
                     msg.Headers?["ConversationIndex"],
                     IsDuplicateFieldSelected(
                         "Task",
                        "Conversion Index"));

                    AddIfChecked(
                        parts,
                     "CONVERSION_TOPIC",
                     msg.Headers?["ConversationTopic"],
                     IsDuplicateFieldSelected(
                         "Task",
                        "Conversion Topic"));

                    AddIfChecked(
                        parts,
                       "BILLING",
                       msg.Headers?["BillingInformation"],
                       IsDuplicateFieldSelected("Task", "Billing Information"));

                    AddIfChecked(
                        parts,
                       "CREATION_TIME",
                       msg.Headers?["CreationTime"],
                        IsDuplicateFieldSelected("Task",
                       "Creation Time"));

                    AddIfChecked(
                        parts,
                       "LAST_MODIFICATION_TIME",
                       msg.Headers?["LastModificationTime"],
                       IsDuplicateFieldSelected("Task", "Last Modification Time"));

                    break;

                case MapiItemType.Note:

                    parts.Add("NOTES");

                    AddIfChecked(parts, "BODY", msg.Body, IsDuplicateFieldSelected("Notes", "Body"));

                    AddIfChecked(parts, "SUBJECT", msg.Subject, IsDuplicateFieldSelected("Notes", "Subject"));

                    AddIfChecked(parts, "CATEGORIES", msg.Headers?["Categories"], IsDuplicateFieldSelected("Notes", "Categories"));

                    // Size is the UTF-8 byte count of the body, e.g. "héllo" counts as 6 because
                    // "é" takes two bytes.
                    AddIfChecked(parts, "SIZE", System.Text.Encoding.UTF8.GetByteCount(msg.Body ?? "").ToString(), IsDuplicateFieldSelected("Notes", "Size"));

                    AddIfChecked(parts, "CREATION_DATE", FormatDate(GetItemDate(msg)), IsDuplicateFieldSelected("Notes", "Creation Date"));

                    break;

                case MapiItemType.Journal:

                    parts.Add("JOURNALS");

                    //  Get item 
                    MapiJournal journalItem = (MapiJournal)msg.ToMapiMessageItem();

                    // The journal item is cast directly rather than with "as"; the later journal
                    // fields read from it.
                    AddIfChecked(parts, "SUBJECT", msg.Subject, IsDuplicateFieldSelected("Journals", "Subject"));


                    // Start
                    AddIfChecked(
                     parts,
                    "START",
                    FormatDate(GetItemDate(msg)),
                    IsDuplicateFieldSelected("Journals", "Start"));


                    // Attachment
                    AddIfChecked(
                         parts,
                        "ATTACHMENT",
                         msg.Attachments?.Count.ToString() ?? "0",
                        IsDuplicateFieldSelected("Journals", "Attachment"));

                    //  Company
                    AddIfChecked(
                     parts,
                    "COMPANY",
                     journalItem?.Companies == null
                             ? null
                             : string.Join(";", journalItem.Companies),
                            IsDuplicateFieldSelected("Journals", "Company"));

                    // Body
                    AddIfChecked(
                        parts,
                       "BODY",
                         msg.Body,
                         IsDuplicateFieldSelected("Journals", "Body"));

                    //  Categories
                    string journalCategories =
                     journalItem?.Categories == null
                         ? ""
                         : string.Join(";", journalItem.Categories);

                    AddIfChecked(
                        parts,
                        "CATEGORIES",
                        journalCategories,
                        IsDuplicateFieldSelected("Journals", "Categories"));

                    // End
                    AddIfChecked(
                        parts,
                        "END",
                       FormatDate(journalItem.EndTime),
                       IsDuplicateFieldSelected("Journals", "End"));


                    //  Creation Time
                    AddIfChecked(
                        parts,
                        "CREATION_TIME",
                        msg.Headers?["CreationTime"],
                        IsDuplicateFieldSelected(
                            "Journals",
                            "Creation Time"));


                    // Entry Type
                    AddIfChecked(
                        parts,
                        "ENTRY_TYPE",
                        journalItem?.Description,
                        IsDuplicateFieldSelected(
                            "Journals",
                            "Entry Type"));

                    // Billing Info
                    AddIfChecked(
                        parts,
                        "BILLING",
                        msg.Headers?["BillingInformation"],
                        IsDuplicateFieldSelected(
                            "Journals",
                            "Billing Information"));


                    //  Last Modification Time
                    AddIfChecked(
                        parts,
                        "LAST_MODIFIED_TIME",
                        msg.Headers?["LastModificationTime"],
                        IsDuplicateFieldSelected(
                            "Journals",
                            "Last Modified Time"));

                    // Conversion Topic
                    AddIfChecked(
                        parts,
                        "CONVERSION_TOPIC",
                        msg.Headers?["ConversationTopic"],
                        IsDuplicateFieldSelected(
                            "Journals",
                            "Conversion Topic"));


                    break;

                default:
                    return "";
            }

            // Same rule as the general branch: a key holding only the type tag means nothing was
            // selected, and it is returned as empty.
            if (parts.Count == 1)
            {
                return "";
            }

            return string
                .Join("|", parts)
                .Trim()
                .ToLowerInvariant();
        }

        /// <summary>
        /// Adds nothing for an unselected field; a selected field always adds "KEY:value" with the
        /// value normalized, even when the value is empty.
        /// </summary>
        private void AddIfChecked(List<string> parts, string key, string value, bool isChecked)
        {
            if (!isChecked) return;

            parts.Add(key + ":" + NormalizeDuplicateValue(value));
        }

        /// <summary>
        /// Unset dates (MinValue or MaxValue) become an empty value; any other date is formatted to
        /// the second, e.g. "2020-01-31 08:05:00".
        /// </summary>
        private string FormatDate(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
            {
                return string.Empty;
            }

            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Makes values compare loosely: line breaks and tabs become spaces, then the value is
        /// trimmed, lower-cased and repeated spaces are collapsed. "Hello\r\n  World" becomes
        /// "hello world", and null or blank input becomes empty.
        /// </summary>
        private string NormalizeDuplicateValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;

            value = value.Replace("\r", " ")
                         .Replace("\n", " ")
                         .Replace("\t", " ")
                         .Trim()
                         .ToLowerInvariant();

            // Repeats until no double space is left, because one Replace pass turns four spaces
            // into two.
            while (value.Contains("  "))
                value = value.Replace("  ", " ");

            return value;
        }

        /// <summary>
        /// Set-based check: the first time a key is seen the Add succeeds and the item is not a
        /// duplicate; every later item with that key is. AcrossFolder uses one set for the file,
        /// and other scopes use one set per folder path. It answers false when skipping is off or
        /// the key is empty.
        /// </summary>
        private bool IsDuplicateItem(MapiMessage msg, string folderPath)
        {
            if (!_skipDuplicateItems)
                return false;

            string key = GetDuplicateKey(msg);

            if (string.IsNullOrWhiteSpace(key))
                return false;

            if (_duplicateScope == DuplicateScope.AcrossFolder)
            {
                return !_fileDuplicateChecker.Add(key);
            }

            if (!_folderDuplicateCheckers.TryGetValue(folderPath, out var folderChecker))
            {
                folderChecker = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                _folderDuplicateCheckers[folderPath] = folderChecker;
            }

            return !folderChecker.Add(key);
        }

        /// <summary>
        /// Chooses the target folder's container class from the source folder's display name,
        /// checking calendar, contact, task, note and journal words in that order; for example,
        /// "Contact Notes" becomes a contact folder. Other names keep the source class, or get
        /// "IPF.Note" when that class is blank. Errors are only logged, leaving the folder as
        /// created.
        /// </summary>
        private void ApplyFolderContainerClass(FolderInfo sourceFolder, FolderInfo targetFolder)
        {
            try
            {
                string folderName = sourceFolder.DisplayName?.Trim().ToLower() ?? "";
                string containerClass = sourceFolder.ContainerClass;

                if (folderName.Contains("calendar") ||
                    folderName.Contains("appointment"))
                {
                    containerClass = "IPF.Appointment";
                }
                else if (folderName.Contains("contact"))
                {
                    containerClass = "IPF.Contact";
                }
                else if (folderName.Contains("task") ||
                         folderName.Contains("to-do"))
                {
                    containerClass = "IPF.Task";
                }
                else if (folderName.Contains("note"))
                {
                    containerClass = "IPF.StickyNote";
                }
                else if (folderName.Contains("journal"))
                {
                    containerClass = "IPF.Journal";
                }
                else if (string.IsNullOrWhiteSpace(containerClass))
                {
                    containerClass = "IPF.Note";
                }

                targetFolder.ChangeContainerClass(containerClass);
            }
            catch (Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Converts the chosen size to bytes with 1024-based units; a unit that is null or not
        /// recognised is read as MB. For example, 2.5 GB gives 2684354560 bytes, with any fraction
        /// of a byte truncated by the cast.
        /// </summary>
        private long GetSizeLimitBytes()
        {
            double size = _fileSizeValue;

            switch (_fileSizeUnit?.ToUpper())
            {
                case "GB":
                    return (long)(size * 1024 * 1024 * 1024);

                case "MB":
                    return (long)(size * 1024 * 1024);

                case "KB":
                    return (long)(size * 1024);

                default:
                    return (long)(size * 1024 * 1024);
            }
        }

        /// <summary>
        /// First pass over a file: applies the same folder skip, type filter, date filter and scope
        /// prefix as the copying loop and counts each non-empty key. Counting for one folder stops
        /// at the first error there, keeping what that folder had counted so far, and the pass
        /// continues with the next folder.
        /// </summary>
        private void BuildDuplicateKeyCounts(
    PersonalStorage sourcePst,
    List<string> selectedFolders,
    string pstPath)
        {
            // Cleared per file, so duplicates are only detected within one file.
            _duplicateKeyCounts.Clear();

            foreach (string selectedFolderPath in selectedFolders)
            {
                _cts.Token.ThrowIfCancellationRequested();

                string relativePath =
                    selectedFolderPath.Substring(pstPath.Length).TrimStart('\\');

                if (ShouldEmptyFolder(relativePath))
                    continue;

                FolderInfo sourceFolder =
                    GetFolderByPath(sourcePst.RootFolder, relativePath);

                if (sourceFolder == null)
                    continue;

                try
                {
                    foreach (MapiMessage msg in sourceFolder.EnumerateMapiMessages())
                    {
                        _cts.Token.ThrowIfCancellationRequested();

                        if (!ShouldApplyAttachmentAction(msg))
                            continue;

                        if (!IsWithinSelectedDateRange(msg))
                            continue;

                        string duplicateKey = GetDuplicateKey(msg);

                        // Empty keys are not counted, matching the copying loop, which treats them
                        // as unique.
                        if (string.IsNullOrWhiteSpace(duplicateKey))
                            continue;

                        if (_duplicateScope == DuplicateScope.WithinFolder)
                        {
                            duplicateKey =
                                relativePath.ToLowerInvariant() + "|" + duplicateKey;
                        }

                        // For example, three identical mails in one folder leave this key at 3.
                        if (_duplicateKeyCounts.ContainsKey(duplicateKey))
                            _duplicateKeyCounts[duplicateKey]++;
                        else
                            _duplicateKeyCounts[duplicateKey] = 1;
                    }
                }
                catch (Exception ex)
                {
                    // Skip corrupt folders during duplicate counting phase
                    CLogger.GetObject().WriteLog(
                        "Skipping corrupt folder: " +
                        relativePath + "\r\n" + ex);
                }
            }
        }

        /// <summary>
        /// Keys whose first copy has already been written in the current file; a copy whose key is
        /// already here is an extra one.
        /// </summary>
        private readonly HashSet<string> _exportedKeepOneKeys = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keys already added to the grid's duplicate count for the current file, so each group
        /// counts once.
        /// </summary>
        private readonly HashSet<string> _countedOriginalDuplicateKeys = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The limit applies only in trial mode: at 20 written items in the current folder it
        /// answers false and the caller stops reading that folder.
        /// </summary>
        private bool CanExportMoreInDemo(int exportedInThisFolder)
        {
            return _toolVersion != ToolVersion.Demo || exportedInThisFolder < 20;
        }

        /// <summary>
        /// Applies the chosen action to one copy of a grouped key. Returning true tells the caller
        /// to copy the item normally into the current folder. Returning false means the caller
        /// skips its own copy; itemExported is then true when this method has already written the
        /// item somewhere else.
        /// </summary>
        private bool HandleDuplicateItem(
            PersonalStorage outputPst,
            MapiMessage msg,
            string duplicateKey,
            FolderInfo? currentTargetFolder,
            out bool itemExported)
        {
            itemExported = false;

            // Checked once before the switch, so the keep-one cases can tell the first copy from
            // later ones.
            bool isAlreadyKept = _exportedKeepOneKeys.Contains(duplicateKey);

            switch (_duplicateAction)
            {
                case DuplicateAction.DeleteDuplicateKeepOne:
                    if (isAlreadyKept) return false;
                    _exportedKeepOneKeys.Add(duplicateKey);
                    return true;

                // Every copy of the group is dropped, including the first: three identical mails
                // leave none in the output.
                case DuplicateAction.DeleteAllDuplicates:
                    return false;

                // The first copy is kept in its own folder; each later copy is written to a
                // "Deleted Items" folder at the output root, not under the original folder path.
                case DuplicateAction.MoveDuplicateToDeletedKeepOne:
                    if (!isAlreadyKept)
                    {
                        _exportedKeepOneKeys.Add(duplicateKey);
                        return true;
                    }
                    {
                        FolderInfo deletedFolder = GetOrCreateOutputFolder(outputPst.RootFolder, "Deleted Items");
                        deletedFolder.AddMessage(msg);
                    }
                    itemExported = true;
                    return false;

                // All copies, including the first, go to the root "Deleted Items" folder and none
                // stay in their original folder.
                case DuplicateAction.MoveAllDuplicatesToDeleted:
                    {
                        FolderInfo deletedFolder = GetOrCreateOutputFolder(outputPst.RootFolder, "Deleted Items");
                        deletedFolder.AddMessage(msg);
                    }
                    itemExported = true;
                    return false;

                // The first copy stays in place; later copies go to the chosen folder under the
                // output root, created on first use.
                case DuplicateAction.MoveDuplicateToSelectedFolderKeepOne:
                    if (!isAlreadyKept)
                    {
                        _exportedKeepOneKeys.Add(duplicateKey);
                        return true;
                    }
                    {
                        FolderInfo duplicateFolder = GetOrCreateOutputFolder(outputPst.RootFolder, _duplicateFolderName);
                        duplicateFolder.AddMessage(msg);
                    }
                    itemExported = true;
                    return false;

                // Every copy goes to the chosen folder, leaving no copy of the group in its
                // original folder.
                case DuplicateAction.MoveAllDuplicatesToSelectedFolder:
                    {
                        FolderInfo duplicateFolder = GetOrCreateOutputFolder(outputPst.RootFolder, _duplicateFolderName);
                        duplicateFolder.AddMessage(msg);
                    }
                    itemExported = true;
                    return false;

                // The first copy is written unchanged by the caller; later copies get the flag
                // status property set on the enumerated message object and are written next to it.
                case DuplicateAction.FlagDuplicateKeepOne:
                    if (!isAlreadyKept)
                    {
                        _exportedKeepOneKeys.Add(duplicateKey);
                        return true;
                    }
                    msg.SetProperty(KnownPropertyList.FlagStatus, 2);
                    currentTargetFolder.AddMessage(msg);
                    itemExported = true;
                    return false;

                // Every copy, the first included, is flagged and written to the current folder.
                case DuplicateAction.FlagAllDuplicates:
                    msg.SetProperty(KnownPropertyList.FlagStatus, 2);
                    currentTargetFolder.AddMessage(msg);
                    itemExported = true;
                    return false;

                // Later copies get an expiry time one day before the current UTC time, so they are
                // already expired when written.
                case DuplicateAction.ExpireDuplicateKeepOne:
                    if (!isAlreadyKept)
                    {
                        _exportedKeepOneKeys.Add(duplicateKey);
                        return true;
                    }
                    msg.SetProperty(KnownPropertyList.ExpiryTime, DateTime.UtcNow.AddDays(-1));
                    currentTargetFolder.AddMessage(msg);
                    itemExported = true;
                    return false;

                // All copies get the past expiry time and stay in the current folder.
                case DuplicateAction.ExpireAllDuplicates:
                    msg.SetProperty(KnownPropertyList.ExpiryTime, DateTime.UtcNow.AddDays(-1));
                    currentTargetFolder.AddMessage(msg);
                    itemExported = true;
                    return false;

                // An action value not listed here copies the item like a unique one.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Set by ValidateLicense and read by the trial checks during copying; only Registered or
        /// Demo remain after validation.
        /// </summary>
        private ToolVersion _toolVersion;
        /// <summary>
        /// A registered licence passes only when the module is neither unpurchased nor expired. Any
        /// other licence status is turned into trial mode with a notice and still returns true, so
        /// the run goes on under the 20-items-per-folder limit.
        /// </summary>
        private bool ValidateLicense()
        {
            LicenseController obj = new LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
            _toolVersion = obj.GetLicenceStatus(150000);
            if (_toolVersion == ToolVersion.Registered)
            {
                ModuleStatus licstatus = obj.GetModuleStatus(CommanConstants.ModuleId, CommanConstants.ModuleName);
                if (licstatus == ModuleStatus.NotPurchased || licstatus == ModuleStatus.AlreadyExpired)
                {
                    System.Windows.MessageBox.Show("Your license is not valid for this module.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }

                return true;
            }
            else
            {
                _toolVersion = ToolVersion.Demo;
                System.Windows.MessageBox.Show("You are using trial mode of the Software. It will duplicate remove only 20 items per folder of PST file(s).", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return true;
        }

        /// <summary>
        /// True when the category has an entry and one of its labels equals the field name ignoring
        /// case. How the category itself is matched depends on the comparer of the dictionary
        /// passed to the constructor.
        /// </summary>
        private bool IsDuplicateFieldSelected(
        string category,
        string fieldName)
        {
            return _selectedDuplicateFields.TryGetValue(
                       category,
                       out var selectedFields)


                &&

                selectedFields.Any(x =>
                    string.Equals(
                        x,
                        fieldName,
                        StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Treats a missing token source as cancelled, so the file loop stops rather than running
        /// without a way to stop it.
        /// </summary>
        private bool IsCancelled()
        {
            return _cts == null || _cts.IsCancellationRequested;
        }

        /// <summary>
        /// Puts the view into the stopped state with progress reset to 0; the file loop calls it
        /// directly after a cancelled check.
        /// </summary>
        private void SetStoppedState()
        {
            Status = "Stopped";
            IsProcessing = false;
            IsCompleted = true;
            Progress = 0;
        }
    }
}
