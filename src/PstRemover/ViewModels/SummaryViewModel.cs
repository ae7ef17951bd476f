/*
 * Collects the settings for a duplicate-removal run, checks them, and then replaces the current
 * view with a RemoverViewModel built from them. Some paired options clear each other in their
 * setters: the two comparison-criteria modes, and the two date-filter modes under
 * IsDateFilterEnabled. Comparison fields chosen in a separate dialog are kept in one shared
 * FieldCategoryViewModel, which RemoverCommand reads when its criteria mode is on. The duplicate
 * action is held as a string key and mapped to the DuplicateAction enum only when RemoverCommand
 * runs. Validation stops at the first failing check, shows a warning and does not navigate.
 */
using PstRemover.Core;
using PstRemover.loggers;
using PstRemover.Models;
using PstRemover.Views;
using SelvaDex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;

namespace PstRemover.ViewModels
{
    /// <summary>
    /// View model for the settings page; source files, nodes, destination and cleanup flags come
    /// from the constructor and are passed on unchanged.
    /// </summary>
    public class  SummaryViewModel:ViewModelBase
    {        
        /// <summary>
        /// These constructor values are only stored here and handed to RemoverViewModel in the same
        /// order.
        /// </summary>
        private readonly List<OstPstFile> _selectedFiles;
        private readonly ObservableCollection<SourceNode> _nodes;
        private readonly string _destinationPath;
        private readonly bool _emptyDeletedItemsFolder;
        private readonly bool _emptyJunkItemsFolder;
        public RelayCommand SpecifyCategoryCommand { get; set; }
        public RelayCommand BackCommand { get; set; }
        public RelayCommand RemoverCommand { get; set; }
        public RelayCommand AddDateRangeCommand { get; set; }
        public RelayCommand RemoveDateRangeCommand { get; set; }
        public RelayCommand SelectActionCommand { get; set; }
        /// <summary>
        /// Passed through to RemoverViewModel without being read here.
        /// </summary>
        private readonly SelvaDex.Models.DuplicateScope _duplicateScope;
        /// <summary>
        /// Created once per SummaryViewModel, so reopening the field dialog shows earlier picks and
        /// RemoverCommand reads the same selections.
        /// </summary>
        private readonly FieldCategoryViewModel _fieldCategoryViewModel = new FieldCategoryViewModel();

        private string _status = "Ready to Start";
        private string _fileSizeUnit = "MB";
        /// <summary>
        /// Kept as text for the input box; it is parsed only when IsFileSizeChecked is true at the
        /// moment RemoverCommand runs.
        /// </summary>
        private string _fileSizeValue = "50";

        private bool _isFileSizeChecked;

        /// <summary>
        /// All six item types start selected.
        /// </summary>
        private bool _isMailChecked = true;
        private bool _isCalendarChecked = true;
        private bool _isContactChecked = true;
        private bool _isTaskChecked = true;
        private bool _isNoteChecked = true;
        private bool _isJournalChecked = true;

        private bool _isSelectActionChecked;
        /// <summary>
        /// The default key must match a case in GetDuplicateAction, or RemoverCommand would reject
        /// it as None.
        /// </summary>
        private string? _selectedAction = "DeleteDuplicateKeepOne";
        private string _folderName = "";

        /// <summary>
        /// General criteria start on, with body text and subject as the fields preselected under
        /// it.
        /// </summary>
        private bool _isGeneralCriteriaChecked = true;
        private bool _isBodyTextChecked = true;
        private bool _isSubjectChecked = true;
        private bool _isSenderEmailChecked;
        private bool _isSenderNameChecked;
        private bool _isReceiverNameChecked;
        private bool _isInternetHeaderChecked;
        private bool _isAttachmentFilesChecked;
        private bool _isDateTimeChecked;

        /// <summary>
        /// Shows the dialog modally over the shared field view model; the dialog result is ignored
        /// because selections are read later from _fieldCategoryViewModel.
        /// </summary>
        private void OpenSpecifyCategoryWindow(object obj)
        {
            var window = new CategoryFieldWindow();
            window.DataContext = _fieldCategoryViewModel;
            window.ShowDialog();
        }

        private int CountItems(SourceNode node)
        {
            try
            {
                int totalItems = 0;

                if (node.IsSelected)
                {
                    totalItems += node.ItemCount;
                }

                foreach (var folder in node.Children)
                {
                    totalItems += CountItems(folder);
                }

                return totalItems;
            }
            catch(Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message, 98, "CountItems");
                return 0;
            }
        }

        /// <summary>
        /// Bound to the selected row of the date range list; RemoveDateRange deletes this item.
        /// </summary>
        public DateRangeModel? SelectedDateRange
        {
            get => _selectedDateRange;
            set
            {
                _selectedDateRange = value;
                OnPropertyChanged(nameof(SelectedDateRange));
            }
        }

        private DateRangeModel? _selectedDateRange;
        private bool _isSkipDuplicateItems;
        private bool _isSpecifyDateRangeActive;
        private bool _isPredefinedTimeActive;
        private bool _isDateFilterEnabled;
        private PredefinedTimeType _predefinedTimeValue;

        /// <summary>
        /// Adds a range only when the dialog is confirmed and the start is not after the end.
        /// </summary>
        private void AddDateRange()
        {
            var dialog = new DateRangeDialog();

            if (dialog.ShowDialog() == true)
            {
                // The test is strict, so a range whose start equals its end is accepted;
                // overlapping or repeated ranges are not checked. For example, a start one day
                // after the end shows the warning and nothing is added.
                if (dialog.StartDate > dialog.EndDate)
                {
                    MessageBox.Show(
                        "Start Date cannot be greater than End Date.",
                        "BelraRa",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                DateRanges.Add(new DateRangeModel
                {
                    StartDate = dialog.StartDate,
                    EndDate = dialog.EndDate
                });
            }
        }

        /// <summary>
        /// Removes the chosen range from DateRanges, or warns when no row is selected.
        /// </summary>
        private void RemoveDateRange()
        {
            if (SelectedDateRange == null)
            {
                MessageBox.Show(
                    "Please select a date range to remove.",
                    "BelraRa",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            DateRanges.Remove(SelectedDateRange);
            // Cleared after removal so the selection no longer points at a removed item.
            SelectedDateRange = null;
        }

        public bool IsMailChecked
        {
            get => _isMailChecked;
            set => SetProperty(ref _isMailChecked, value, nameof(IsMailChecked));
        }

        public bool IsCalendarChecked
        {
            get => _isCalendarChecked;
            set => SetProperty(ref _isCalendarChecked, value, nameof(IsCalendarChecked));
        }

        public bool IsContactChecked
        {
            get => _isContactChecked;
            set => SetProperty(ref _isContactChecked, value, nameof(IsContactChecked));
        }

        public bool IsTaskChecked
        {
            get => _isTaskChecked;
            set => SetProperty(ref _isTaskChecked, value, nameof(IsTaskChecked));
        }

        public bool IsNoteChecked
        {
            get => _isNoteChecked;
            set => SetProperty(ref _isNoteChecked, value, nameof(IsNoteChecked));
        }

        public bool IsJournalChecked
        {
            get => _isJournalChecked;
            set => SetProperty(ref _isJournalChecked, value, nameof(IsJournalChecked));
        }

        /// <summary>
        /// Copied with ToList when RemoverCommand hands it on, so later edits here do not change
        /// the list the run received.
        /// </summary>
        public ObservableCollection<DateRangeModel> DateRanges { get; set; } = new ObservableCollection<DateRangeModel>();

        /// <summary>
        /// Stores the pass-through values and wires every command.
        /// </summary>
        public SummaryViewModel(List<OstPstFile> selectedFiles,ObservableCollection<SourceNode> nodes, string destinationPath,
            bool emptyDeletedItemsFolder, bool emptyJunkItemsFolder,
            SelvaDex.Models.DuplicateScope duplicateScope)
        {

            _selectedFiles = selectedFiles;
            _nodes = nodes;
            _destinationPath = destinationPath;
            _selectedDateRange = SelectedDateRange;
            _emptyDeletedItemsFolder = emptyDeletedItemsFolder;
            _emptyJunkItemsFolder = emptyJunkItemsFolder;
            _duplicateScope = duplicateScope;
            // Set through the property rather than the field so change notifications go out for
            // the action bindings.
            SelectedAction = "DeleteDuplicateKeepOne";
            IsSelectActionChecked = true;
            
            // Switches back to the page held in MainViewModel.Instance.ViewPage without validating
            // anything.
            BackCommand = new RelayCommand(o =>
            {
                MainViewModel.Instance.CurrentView = MainViewModel.Instance.ViewPage;
            });

            // Checks run in order: criteria mode, chosen fields, action, folder name, split size.
            // The first failure shows a warning and returns.
            RemoverCommand = new RelayCommand(o =>
            {
                // Stays 0 when splitting is off; only a parsed positive size replaces it.
                double maxFileSize = 0;

                // At least one mode must be on. The two setters clear each other, so both can be
                // off but turning one on turns the other off.
                if (!IsSkipDuplicateItems && !IsGeneralCriteriaChecked)
                {
                    MessageBox.Show("Please select Comparison Criteria.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Stays an empty dictionary in general-criteria mode, and that empty dictionary is
                // what gets passed on.
                Dictionary<string, List<string>> selectedDuplicateFields = new();
                if (IsSkipDuplicateItems)
                {
                    selectedDuplicateFields = _fieldCategoryViewModel.GetSelectedDuplicateFields();
                    // In custom-field mode, a null or empty selection from the dialog blocks the
                    // run.
                    if (selectedDuplicateFields == null || !selectedDuplicateFields.Any())
                    {
                        MessageBox.Show("Please select at least one duplicate filter.",
                          "BelraRa",
                          MessageBoxButton.OK,
                          MessageBoxImage.Warning);
                        return;
                    }
                }
                // Any key not listed in GetDuplicateAction, null included, becomes None and is
                // rejected here.
                var selectedAction = GetDuplicateAction();
                if (selectedAction == SelvaDex.Models.DuplicateAction.None)
                {
                    MessageBox.Show("Please select a valid duplicate action.",
                        "BelraRa",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                // Only the two move-to-selected-folder actions need a folder name; every other
                // action skips this check.
                if (selectedAction == SelvaDex.Models.DuplicateAction.MoveDuplicateToSelectedFolderKeepOne ||
                    selectedAction == SelvaDex.Models.DuplicateAction.MoveAllDuplicatesToSelectedFolder)
                {
                    if (string.IsNullOrWhiteSpace(FolderName))
                    {
                        MessageBox.Show("Please enter folder name.",
                            "BelraRa",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return;
                    }
                }

                // Uses double.TryParse with the current culture. "50" gives 50, while "0", "-2" or
                // "abc" show the warning. FileSizeUnit is passed as given and not converted.
                if (IsFileSizeChecked)
                {
                    if (string.IsNullOrWhiteSpace(FileSizeValue) ||
                        !double.TryParse(FileSizeValue, out var size) ||
                        size <= 0)
                    {
                        MessageBox.Show("Please enter a valid split PST file size.",
                            "BelraRa",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    maxFileSize = size;
                }                

                // Trimming happens after validation. For actions that skip the name check, a blank
                // or empty name is passed on as it stands.
                FolderName = FolderName?.Trim();

                // Arguments are positional, so their order must match the RemoverViewModel
                // constructor exactly. The date ranges, date filter flags and predefined time are
                // passed whether or not date filtering is on.
                MainViewModel.Instance.CurrentView =
                new RemoverViewModel(_selectedFiles, _nodes, _destinationPath,
                    _emptyDeletedItemsFolder, _emptyJunkItemsFolder,
                    IsMailChecked, IsCalendarChecked, IsContactChecked,
                    IsTaskChecked, IsNoteChecked, IsJournalChecked,
                    DateRanges.ToList(), IsSkipDuplicateItems, _duplicateScope,
                    IsFileSizeChecked, maxFileSize, FileSizeUnit,
                    selectedAction, FolderName, 
                    selectedDuplicateFields,                    
                    IsGeneralCriteriaChecked, IsBodyTextChecked, IsSubjectChecked,
                    IsSenderEmailChecked, IsSenderNameChecked, IsReceiverNameChecked,
                    IsInternetHeaderChecked, IsAttachmentFilesChecked, IsDateTimeChecked,
                    IsDateFilterEnabled, IsPredefinedTimeActive, PredefinedTimeValue);
            });

            AddDateRangeCommand = new RelayCommand(_ => AddDateRange());
            RemoveDateRangeCommand = new RelayCommand(_ => RemoveDateRange());

           
            SpecifyCategoryCommand = new RelayCommand(OpenSpecifyCategoryWindow);

            // The command parameter's ToString text becomes the action key; a null parameter is
            // ignored.
            SelectActionCommand = new RelayCommand(o =>
            {
                if (o == null)
                    return;

                SelectedAction = o.ToString()!;
                IsSelectActionChecked = true;
            });
        }

        /// <summary>
        /// Turning this on clears IsGeneralCriteriaChecked. That setter gets false, so it does not
        /// set this one back, and the pair cannot loop.
        /// </summary>
        public bool IsSkipDuplicateItems
        {
            get => _isSkipDuplicateItems;
            set
            {
                SetProperty(ref _isSkipDuplicateItems, value, nameof(IsSkipDuplicateItems));
                if (value)
                    IsGeneralCriteriaChecked = false;
            }
        }

        /// <summary>
        /// Plain start and end pair shown in the list and passed on as entered in the dialog.
        /// </summary>
        public class DateRangeModel
        {
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
        }

        public bool IsGeneralCriteriaChecked
        {
            get => _isGeneralCriteriaChecked;
            set
            {
                SetProperty(ref _isGeneralCriteriaChecked, value, nameof(IsGeneralCriteriaChecked));                    
                if (value)
                    IsSkipDuplicateItems = false;
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is the same.
        /// </summary>
        public bool IsFileSizeChecked
        {
            get => _isFileSizeChecked;
            set
            {
                _isFileSizeChecked = value;
                OnPropertyChanged(nameof(IsFileSizeChecked));
            }
        }

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value, nameof(Status));
        }

        public string FileSizeUnit
        {
            get => _fileSizeUnit;
            set => SetProperty(ref _fileSizeUnit, value, nameof(FileSizeUnit));
        }

        public string FileSizeValue
        {
            get => _fileSizeValue;
            set => SetProperty(ref _fileSizeValue, value, nameof(FileSizeValue));
        }

        public bool IsSelectActionChecked
        {
            get => _isSelectActionChecked;
            set => SetProperty(ref _isSelectActionChecked, value, nameof(IsSelectActionChecked));
        }

        /// <summary>
        /// Also notifies IsDeleteDuplicateKeepOneSelected and IsFolderNameEnabled, because those
        /// values are derived from this key.
        /// </summary>
        public string? SelectedAction
        {
            get => _selectedAction;
            set
            {
                _selectedAction = value;
                OnPropertyChanged(nameof(SelectedAction));
                OnPropertyChanged(nameof(IsDeleteDuplicateKeepOneSelected));
                OnPropertyChanged(nameof(IsFolderNameEnabled));
            }
        }

        /// <summary>
        /// True only for the "DeleteDuplicateKeepOne" key. Setting it to false does nothing, so
        /// another control must set the key when a different action is chosen.
        /// </summary>
        public bool IsDeleteDuplicateKeepOneSelected
        {
            get => SelectedAction == "DeleteDuplicateKeepOne";
            set
            {
                if (value)
                    SelectedAction = "DeleteDuplicateKeepOne";
            }
        }

        public string FolderName
        {
            get => _folderName;
            set => SetProperty(ref _folderName, value, nameof(FolderName));
        }

        /// <summary>
        /// True only for the two actions that move duplicates to a folder named by the user.
        /// </summary>
        public bool IsFolderNameEnabled =>
            SelectedAction == "MoveDuplicateToSelectedFolderKeepOne" ||
            SelectedAction == "MoveAllDuplicatesToSelectedFolder";
        
        /// <summary>
        /// Maps the string key to the enum with exact, case-sensitive matches. For example,
        /// "FlagAllDuplicates" gives FlagAllDuplicates, while "flagallduplicates" or null gives
        /// None.
        /// </summary>
        private SelvaDex.Models.DuplicateAction GetDuplicateAction()
        {{
                return SelectedAction switch
                {
                    "DeleteDuplicateKeepOne" => SelvaDex.Models.DuplicateAction.DeleteDuplicateKeepOne,
                    "DeleteAllDuplicates" => SelvaDex.Models.DuplicateAction.DeleteAllDuplicates,
                    "MoveDuplicateToDeletedKeepOne" => SelvaDex.Models.DuplicateAction.MoveDuplicateToDeletedKeepOne,
                    "MoveAllDuplicatesToDeleted" => SelvaDex.Models.DuplicateAction.MoveAllDuplicatesToDeleted,
                    "MoveDuplicateToSelectedFolderKeepOne" => SelvaDex.Models.DuplicateAction.MoveDuplicateToSelectedFolderKeepOne,
                    "MoveAllDuplicatesToSelectedFolder" => SelvaDex.Models.DuplicateAction.MoveAllDuplicatesToSelectedFolder,
                    "FlagDuplicateKeepOne" => SelvaDex.Models.DuplicateAction.FlagDuplicateKeepOne,
                    "FlagAllDuplicates" => SelvaDex.Models.DuplicateAction.FlagAllDuplicates,
                    "ExpireDuplicateKeepOne" => SelvaDex.Models.DuplicateAction.ExpireDuplicateKeepOne,
                    "ExpireAllDuplicates" => SelvaDex.Models.DuplicateAction.ExpireAllDuplicates,                  
                    _ => SelvaDex.Models.DuplicateAction.None
                };
            }
        }
        public bool IsBodyTextChecked
        {
            get => _isBodyTextChecked;
            set => SetProperty(ref _isBodyTextChecked, value, nameof(IsBodyTextChecked));
        }

        public bool IsSubjectChecked
        {
            get => _isSubjectChecked;
            set => SetProperty(ref _isSubjectChecked, value, nameof(IsSubjectChecked));
        }

        public bool IsSenderEmailChecked
        {
            get => _isSenderEmailChecked;
            set => SetProperty(ref _isSenderEmailChecked, value, nameof(IsSenderEmailChecked));
        }

        public bool IsSenderNameChecked
        {
            get => _isSenderNameChecked;
            set => SetProperty(ref _isSenderNameChecked, value, nameof(IsSenderNameChecked));
        }

        public bool IsReceiverNameChecked
        {
            get => _isReceiverNameChecked;
            set => SetProperty(ref _isReceiverNameChecked, value, nameof(IsReceiverNameChecked));
        }

        public bool IsInternetHeaderChecked
        {
            get => _isInternetHeaderChecked;
            set => SetProperty(ref _isInternetHeaderChecked, value, nameof(IsInternetHeaderChecked));
        }

        public bool IsAttachmentFilesChecked
        {
            get => _isAttachmentFilesChecked;
            set => SetProperty(ref _isAttachmentFilesChecked, value, nameof(IsAttachmentFilesChecked));
        }

        public bool IsDateTimeChecked
        {
            get => _isDateTimeChecked;
            set => SetProperty(ref _isDateTimeChecked, value, nameof(IsDateTimeChecked));
        }

        /// <summary>
        /// Returns early when SetProperty returns false. Otherwise turning this on clears
        /// IsPredefinedTimeActive, making the two date modes exclusive.
        /// </summary>
        public bool IsSpecifyDateRangeActive
        {
            get => _isSpecifyDateRangeActive;
            set
            {
                if (!SetProperty(ref _isSpecifyDateRangeActive, value, nameof(IsSpecifyDateRangeActive)))
                    return;

                if (value)
                    IsPredefinedTimeActive = false;
            }
        }

        /// <summary>
        /// Mirror of IsSpecifyDateRangeActive: turning this on clears the specific-range mode.
        /// </summary>
        public bool IsPredefinedTimeActive
        {
            get => _isPredefinedTimeActive;
            set
            {
                if (!SetProperty(ref _isPredefinedTimeActive, value, nameof(IsPredefinedTimeActive)))
                    return;

                if (value)
                    IsSpecifyDateRangeActive = false;
            }
        }

        /// <summary>
        /// Enabling with neither mode active picks the specific-range mode, while a mode already
        /// chosen is kept. Disabling clears both modes. For example, enabling from a fresh state
        /// sets IsSpecifyDateRangeActive to true, and disabling then sets both modes to false.
        /// </summary>
        public bool IsDateFilterEnabled
        {
            get => _isDateFilterEnabled;
            set
            {
                if (!SetProperty(ref _isDateFilterEnabled, value, nameof(IsDateFilterEnabled)))
                    return;

                if (value)
                {                    
                    if (!IsSpecifyDateRangeActive && !IsPredefinedTimeActive)
                    {
                        IsSpecifyDateRangeActive = true;
                    }
                }
                else
                {                    
                    IsSpecifyDateRangeActive = false;
                    IsPredefinedTimeActive = false;
                }
            }
        }

        /// <summary>
        /// Read only when RemoverCommand passes it on; nothing here checks it against
        /// IsPredefinedTimeActive.
        /// </summary>
        public PredefinedTimeType PredefinedTimeValue
        {
            get => _predefinedTimeValue;
            set => SetProperty(ref _predefinedTimeValue, value, nameof(PredefinedTimeValue));
        }
    }
}
