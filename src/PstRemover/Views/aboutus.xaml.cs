/*
 * About window with a hyperlink to the product site and an OK button that closes it.
 */
using PstRemover.Models;
using PstRemover.ViewModels;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;


namespace PstRemover.Views
{
    /// <summary>
    /// Interaction logic for aboutus.xaml
    /// </summary>
    public partial class aboutus : Window
    {
        public aboutus()
        {

            InitializeComponent();

        }

        /// <summary>
        /// A Hyperlink outside a navigation host does not navigate on its own, so this handler
        /// opens the URI in the default browser through the shell.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = e.Uri.AbsoluteUri,
                UseShellExecute = true
            };

            Process.Start(psi);
            // Marking the event handled stops WPF from also trying to navigate.
            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
