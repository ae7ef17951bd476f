/*
 * Modal picker that fills a combo box with Outlook profile names supplied by the caller, and
 * reports the chosen name through SelectedProfile once the dialog returns true.
 */
using System.Collections.Generic;
using System.Windows;


namespace SelvaDex.Views
{
    /// <summary>
    /// Interaction logic for OutlookProfileWindow.xaml
    /// </summary>
    public partial class OutlookProfileWindow : Window
    {
        public string SelectedProfile { get; private set; }

        public OutlookProfileWindow(List<string> profiles)
        {
            InitializeComponent();

            cmbProfiles.ItemsSource = profiles;

            // Preselecting the first entry lets Select yield a name even if the user never touches
            // the list, while an empty list leaves nothing selected.
            if (profiles.Count > 0)
                cmbProfiles.SelectedIndex = 0;
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // With no selected item, SelectedProfile becomes null, yet the dialog still returns
            // true.
            SelectedProfile = cmbProfiles.SelectedItem?.ToString();
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
