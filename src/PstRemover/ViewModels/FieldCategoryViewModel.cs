/*
 * Holds per-category checklists of the item fields that decide whether two items count as
 * duplicates. Each category's list is built once with its default fields ticked. ShowCategory
 * points CurrentFields at one of those same collections, so ticks made in the view land in
 * CategoryFields directly. Save snapshots every category that has a tick into
 * SelectedDuplicateFields, while GetSelectedDuplicateFields builds the same shape from the live
 * ticks without touching that snapshot.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PstRemover.Core;


namespace PstRemover.ViewModels
{
    public class FieldCategoryViewModel : ViewModelBase
    {
        private string _headerText;
        private ObservableCollection<FieldItem> _currentFields;

        public string HeaderText
        {
            get => _headerText;
            set { _headerText = value; OnPropertyChanged(nameof(HeaderText)); }
        }

        public ObservableCollection<FieldItem> CurrentFields
        {
            get => _currentFields;
            set { _currentFields = value; OnPropertyChanged(nameof(CurrentFields)); }
        }

        public Dictionary<string, ObservableCollection<FieldItem>> CategoryFields { get; }

        public RelayCommand SaveCommand { get; }
        public RelayCommand ResetCommand { get; }

        /// <summary>
        /// Filled only by Save; it stays empty until the first save and does not follow ticks made
        /// afterwards.
        /// </summary>
        public Dictionary<string, List<string>> SelectedDuplicateFields { get; private set; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Field initializers run before the constructor body, so this table exists when
        /// CreateFields reads it. A name must match its field list exactly to be pre-ticked.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> DefaultSelectedFields = new Dictionary<string, HashSet<string>>
        {
            { "Mail", new HashSet<string> { "Subject", "Mail Body" } },
            { "Contact", new HashSet<string> { "Full Name", "Email Address", "Mobile Number" } },
            { "Calendar", new HashSet<string> { "Subject", "Start Date", "End Date" } },
            { "Task", new HashSet<string> { "Subject", "Start Date", "Due Date" } },
            { "Notes", new HashSet<string> { "Body" } },
            { "Journals", new HashSet<string> { "Subject", "Start" } }
        };


        public FieldCategoryViewModel()
        {
            CategoryFields = new Dictionary<string, ObservableCollection<FieldItem>>
            {
                { "Mail", CreateFields("Mail", "Subject", "Mail Body", "To","From", "CC", "BCC", "Attachment", "Sender Name", "Internet Message ID", "Sent Date", "Recepient Name", "Sender Email", "Transport Msg Header", "Billing Information") },
                { "Contact", CreateFields("Contact","Full Name", "Email Address", "Mobile Number", "Job Title", "Categories", "Company", "Birthday", "Home Phone Number", "Business Fax Number", "Billing Information", "Subject", "Business Address", "Business Phone", "Location") },
                { "Calendar", CreateFields("Calendar","Subject", "Start Date", "End Date", "Attachment", "Categories", "To", "CC", "BCC", "From", "Location", "Billing Information", "Creation Time", "Companies", "Last Modification Time") },
                { "Task", CreateFields("Task","Subject", "Start Date", "Body", "Due Date", "Categories", "Companies", "Status", "Attachment","Actual Work", "Conversion Index", "Conversion Topic", "Billing Information", "Creation Time", "Last Modification Time") },
                { "Notes", CreateFields("Notes","Body", "Subject", "Categories", "Size", "Creation Date") },
                { "Journals", CreateFields("Journals","Subject", "Start", "Attachment", "Company", "Body", "Categories", "End", "Creation Time", "Entry Type", "Billing Information", "Last Modified Time", "Conversion Topic") }
            };
            // Must come after CategoryFields is assigned, since ShowCategory looks the name up
            // there.
            ShowCategory("Mail"); // Default category
            SaveCommand = new RelayCommand(Save);
            ResetCommand = new RelayCommand(Reset);
        }

        /// <summary>
        /// The lookup is case-sensitive; an unknown name such as "mail" leaves the previous header
        /// and list in place.
        /// </summary>
        public void ShowCategory(string category)
        {
            if (CategoryFields.ContainsKey(category))
            {
                HeaderText = $"Please Select {category} Fields";
                CurrentFields = CategoryFields[category];
            }
        }

        /// <summary>
        /// Example: Notes with Body and Subject gives Body ticked and Subject unticked; a category
        /// missing from the defaults gets every field unticked.
        /// </summary>
        private ObservableCollection<FieldItem> CreateFields(string category, params string[] fields)
        {
            return new ObservableCollection<FieldItem>(
                fields.Select(x => new FieldItem
                {
                    Name = x,
                    IsSelected = DefaultSelectedFields.ContainsKey(category) &&
                                         DefaultSelectedFields[category].Contains(x)
                }));
        }

        private void Save(object obj)
        {
            // Clearing first drops categories whose ticks were all removed since the last save.
            SelectedDuplicateFields.Clear();

            foreach (var category in CategoryFields)
            {
                var selected = category.Value
                                       .Where(x => x.IsSelected)
                                       .Select(x => x.Name)
                                       .ToList();

                if (selected.Any())  // Only add categories with selections
                {
                    SelectedDuplicateFields[category.Key] = selected;
                }
            }

            MessageBox.Show("Duplicate fields saved successfully.",
                            "BelraRa",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Unticks only the category currently shown; other categories keep their ticks, and the
        /// saved selection is unchanged until Save runs again.
        /// </summary>
        private void Reset(object obj)
        {
            foreach (var field in CurrentFields)
                field.IsSelected = false;
        }

        /// <summary>
        /// Example: with only the default ticks the result has six keys, Mail mapping to Subject
        /// and Mail Body in list order; a category with nothing ticked is left out rather than
        /// mapped to an empty list.
        /// </summary>
        public Dictionary<string, List<string>> GetSelectedDuplicateFields()
        {
            var result = new Dictionary<string, List<string>>();

            foreach (var category in CategoryFields)
            {
                var selected = category.Value
                    .Where(x => x.IsSelected)         
                    .Select(x => x.Name)
                    .ToList();

                if (selected.Any())
                {
                    result[category.Key] = selected;
                }
            }

            return result;
        }
    }
}
