/*
 * User control for the home page that holds an Add Outlook Profile button wired to
 * AddOutlookProfile_Click.
 */
using PstRemover.Models;
using PstRemover.ViewModels;
using System.Buffers.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Animation;
using SelvaDex.Models;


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

        }
    }
}
