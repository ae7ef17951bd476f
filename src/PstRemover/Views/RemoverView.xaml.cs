/*
 * Hosts the remover screen: hyperlinks open their address through the shell, with any launch
 * failure ignored, and the Close button closes the main window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PstRemover.Views
{
    public partial class RemoverView : UserControl
    {
        public RemoverView()
        {
            InitializeComponent();
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute hands the URI to the system's default handler instead of
                // treating it as a program to run.
                Process.Start(new ProcessStartInfo
                {
                    FileName = e.Uri.AbsoluteUri,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {

            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }
    }
}
