/*
 * Input filters for the page's controls: date pickers ignore every key except Tab, so focus can
 * still move on, and number boxes accept only digit text, whether typed or pasted.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PstRemover.Views
{
    /// <summary>
    /// Interaction logic for ViewPage.xaml
    /// </summary>
    public partial class ViewPage : UserControl
    {
        public ViewPage()
        {
            InitializeComponent();
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Allow only the Tab key
            if (e.Key != Key.Tab)
            {
                e.Handled = true; // Disable typing/editing
            }
        }

        private void NumberOnlyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk must be one or more digits: "7" passes, while "-" or "a" is
            // blocked.
            e.Handled = !Regex.IsMatch(e.Text, @"^[0-9]+$");
        }

        private void NumberOnlyTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pasting "123" goes through; "12a", an empty string or non-text data is cancelled.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                if (!Regex.IsMatch(text, @"^[0-9]+$"))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
