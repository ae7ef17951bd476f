/*
 * Window whose tab buttons each ask a FieldCategoryViewModel to show one item category: Mail,
 * Contact, Calendar, Task, Notes or Journals. The constructor creates the view model and sets it
 * as the DataContext, so the bindings and the click handlers share one instance.
 */
using System.Windows;
using PstRemover.ViewModels;

namespace PstRemover.Views
{
    public partial class CategoryFieldWindow : Window
    {
        /// <summary>
        /// Returns null if DataContext is cleared or replaced by another type, in which case the
        /// null-conditional calls in the tab handlers do nothing.
        /// </summary>
        private FieldCategoryViewModel ViewModel => DataContext as FieldCategoryViewModel;

        public CategoryFieldWindow()
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model once it is assigned
            // here, after InitializeComponent has built the controls.
            DataContext = new FieldCategoryViewModel();
        }

        private void MailTab_Click(object sender, RoutedEventArgs e)
            => ViewModel?.ShowCategory("Mail");

        private void ContactTab_Click(object sender, RoutedEventArgs e)
            => ViewModel?.ShowCategory("Contact");

        private void CalendarTab_Click(object sender, RoutedEventArgs e)
            => ViewModel?.ShowCategory("Calendar");

        private void TaskTab_Click(object sender, RoutedEventArgs e)
            => ViewModel?.ShowCategory("Task");

        private void NotesTab_Click(object sender, RoutedEventArgs e)
            => ViewModel?.ShowCategory("Notes");

        private void JournalsTab_Click(object sender, RoutedEventArgs e)
            => ViewModel?.ShowCategory("Journals");
    }
}
