/*
 * Modal prompt that shows a file name and collects a password; the caller should read Password
 * only after ShowDialog returns true, because cancelling leaves it empty.
 */
using System.Windows;

namespace PstRemover.Views
{
    public partial class PasswordWindow : Window
    {
        public string Password { get; private set; } = string.Empty;

        public PasswordWindow(string fileName)
        {
            InitializeComponent();

            // Setting Owner lets CenterOwner in the XAML place the prompt over the main window.
            this.Owner = Application.Current.MainWindow;
            FileNameText.Text = fileName;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Password = PstPasswordBox.Password;
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
