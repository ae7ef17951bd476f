/*
 * Modal dialog that collects a start date and an end date from two date pickers and exposes them
 * through StartDate and EndDate when it closes with true.
 */
using System;
using System.Windows;

namespace PstRemover.Views
{
    public partial class DateRangeDialog : Window
    {
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }

        public DateRangeDialog()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Both pickers must hold a date. If either is empty, a message is shown and the dialog
            // stays open with both properties unchanged.
            if (!StartDatePicker.SelectedDate.HasValue || !EndDatePicker.SelectedDate.HasValue)
            {
                System.Windows.MessageBox.Show("Please select start date and end date.",
                    "BelraRa",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // The properties are set only on this path, just before DialogResult closes the
            // window, so they hold the picked dates only after a true result.
            StartDate = StartDatePicker.SelectedDate.Value;
            EndDate = EndDatePicker.SelectedDate.Value;

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
