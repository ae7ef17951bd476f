/*
 * User control for the home page that holds an Add Outlook Profile button wired to
 * AddOutlookProfile_Click. The handler lets the user pick one of the current user's Outlook
 * profiles and keeps its name in SelectedProfileName.
 */
using PstRemover.Models;
using PstRemover.ViewModels;
using System.Buffers.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Animation;
using SelvaDex.Models;
using SelvaDex.Views;
using System.Collections.Generic;


namespace PstRemover.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// SelectedProfileName can only be set from inside this control.
        /// </summary>
        public string SelectedProfileName { get; private set; }
        public HomeView()
        {
            InitializeComponent();

        }

        private void AddOutlookProfile_Click(object sender, RoutedEventArgs e)
        {
            List<string> profiles = GetOutlookProfile.GetOutlookProfiles();
            if (profiles.Count == 0)
            {
                MessageBox.Show("No Outlook profile was found.", "BelraRa", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            OutlookProfileWindow profileWindow = new OutlookProfileWindow(profiles);
            profileWindow.Owner = Application.Current.MainWindow;
            if (profileWindow.ShowDialog() == true)
                SelectedProfileName = profileWindow.SelectedProfile;
        }
    }
}
