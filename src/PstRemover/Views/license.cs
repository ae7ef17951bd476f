/*
 * Activates the product license from a dialog in one of two modes chosen by radio buttons: online
 * with a typed key, or offline with a license file picked through a file dialog. Both modes build
 * a LicenseController from the shared tool constants and show the controller's own message when
 * activation fails. On success they offer to restart the program by scheduling a delayed relaunch
 * through cmd and then ending this process. The radio handlers switch which input is editable, and
 * a separate handler asks the controller to write a license request file and shows its path.
 */
using System.Diagnostics;
using System.Windows;
using PstRemover.Models;
using System.Collections.Generic;
using System;
using System.IO;
using LicenseApi;
using Microsoft.Win32;

namespace PstRemover.Views
{
    /// <summary>
    /// Interaction logic for license.xaml
    /// </summary>
    public partial class license : Window
    {
        public license()
        {
            InitializeComponent();          
        }
        
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// The mode is chosen from radiobuttonOnline alone, so any state other than checked,
        /// including null, takes the offline branch.
        /// </summary>
        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (radiobuttonOnline.IsChecked == true)
                {
                    // Trimming means a key made only of spaces counts as empty and stops here
                    // before any controller is created.
                    string serial = tbLicenseKey.Text.Trim();

                    if (string.IsNullOrEmpty(serial))
                    {
                        MessageBox.Show(
                            "Please select a valid file path.",
                            "BelraRa",
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Information);

                        return;
                    }

                    LicenseApi.LicenseController controller = new LicenseApi.LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
                    string licenceRequest = "";
                    // On failure the controller writes its explanation into licenceRequest through
                    // the ref argument, and that text is what the user sees.
                    bool res = controller.ActivateLicenseByKey(serial, CommanConstants.ModuleId, ref licenceRequest);
                    if (!res)
                    {
                        MessageBox.Show(licenceRequest);
                        return;
                    }

                    var result = MessageBox.Show(
                     "License activated successfully.\n\n" +
                     "Do you want to restart the application now?",
                     "BelraRa",
                     MessageBoxButton.YesNo,
                     MessageBoxImage.Information);

                    // Choosing No leaves the dialog open and nothing is relaunched.
                    if (result == MessageBoxResult.Yes)
                    {
                        string exePath = Environment.ProcessPath;
                        int currentPid = Process.GetCurrentProcess().Id;

                        // Use cmd to relaunch the EXE after current one exits
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = "cmd.exe",
                            Arguments = $"/C timeout /t 2 /nobreak > nul && start \"\" \"{exePath}\"",
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden
                        });

                        // Kill current instance
                        Application.Current.Shutdown();

                        // Exit ends the process at once with code 0, so the two-second timeout in
                        // the cmd line is the only gap before the new copy starts.
                        Environment.Exit(0);
                    }
                }
                else
                {

                    string filePath = LicenseFilePathTextBox.Text.Trim();

                    // An empty path and a path to a file that does not exist both stop here,
                    // before the controller is created.
                    if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                    {
                        MessageBox.Show(
                            "Please select a valid file path.",
                            "BelraRa",
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Information);

                        return;
                    }

                    LicenseApi.LicenseController controller = new LicenseApi.LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
                    string message = "";
                    // Same contract as the key branch: false means message holds the text to show.
                    bool res = controller.ActivateLicense(filePath, ref message);
                    if (!res)
                    {
                        MessageBox.Show(message);
                        return;
                    }

                    var result = MessageBox.Show(
                     "License activated successfully.\n\n" +
                     "Do you want to restart the application now?",
                     "BelraRa",
                     MessageBoxButton.YesNo,
                     MessageBoxImage.Information);

                    if (result == MessageBoxResult.Yes)
                    {
                        string exePath = Environment.ProcessPath;
                        int currentPid = Process.GetCurrentProcess().Id;

                        // Use cmd to relaunch the EXE after current one exits
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = "cmd.exe",
                            Arguments = $"/C timeout /t 2 /nobreak > nul && start \"\" \"{exePath}\"",
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden
                        });

                        // Kill current instance
                        Application.Current.Shutdown();

                        Environment.Exit(0);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only fills the path box; whether the file exists is checked later, when Activate is
        /// clicked.
        /// </summary>
        private void BrowseLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "License Files (*.lic)|*.lic|All Files (*.*)|*.*",
                Title = "Select License File"
            };

            if (dialog.ShowDialog() == true)
            {
                LicenseFilePathTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Builds a one-item request for this tool's module with custom pricing; the controller
        /// writes the request file and returns its path, which is shown so the user can send it on.
        /// Any exception is caught and nothing is shown.
        /// </summary>
        private void GenerateFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LicenseApi.LicenseController controller = new LicenseApi.LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
                SubscriptionRequestModel reqModel = new SubscriptionRequestModel()
                {
                    ModuleIndex = CommanConstants.ModuleId,
                    ModelName = CommanConstants.ModuleName,
                    pricingType = PricingType.CustomPricing,
                };
                List<SubscriptionRequestModel> request = new List<SubscriptionRequestModel>();
                request.Add(reqModel);
                string path = controller.GenerateCustomLicenceRequest(request);
                MessageBox.Show("Please share this file wihe our support team: " + path);
            }
            catch(Exception)
            {

            }
           
        }

        /// <summary>
        /// Mirror of the online handler: the key box becomes read-only while the path box and
        /// Browse button open up.
        /// </summary>
        private void radiobuttonOffline_Checked(object sender, RoutedEventArgs e)
        {
            if (radiobuttonOffline.IsChecked == true)
            {
                if (tbLicenseKey != null)
                    tbLicenseKey.IsReadOnly = true;

                if (LicenseFilePathTextBox != null)
                    LicenseFilePathTextBox.IsReadOnly = false;

                if (btnBrowseLicenseFile != null)
                    btnBrowseLicenseFile.IsEnabled = true;
            }
        }

        /// <summary>
        /// The null checks matter because this handler can run while InitializeComponent is still
        /// building the window, since the XAML checks this button before the later controls are
        /// assigned to their fields.
        /// </summary>
        private void radiobuttonOnline_Checked(object sender, RoutedEventArgs e)
        {
            if (radiobuttonOnline.IsChecked == true)
            {
                if (tbLicenseKey != null)
                    tbLicenseKey.IsReadOnly = false;

                if (LicenseFilePathTextBox != null)
                    LicenseFilePathTextBox.IsReadOnly = true;

                if (btnBrowseLicenseFile != null)
                    btnBrowseLicenseFile.IsEnabled = false;
            }
        }
    }
}
