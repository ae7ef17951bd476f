/*
 * Main window that reflects licence state. At startup it asks LicenseController for the tool's
 * status, collapses the Activate and Buy Now buttons when the licence is full, and passes FULL,
 * EXPIRED or DEMO to the shared MainViewModel instance. Buttons in the top bar and in the help
 * popup open product, purchase and contact pages in the default browser, write a licence request
 * file, or show the licence dialog and then re-check the status. Closing the window asks for
 * confirmation first.
 */
using LicenseApi;
using PstRemover.Models;
using PstRemover.ViewModels;
using PstRemover.Views;
using SelvaDex.ToolDetails;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;


namespace PstRemover
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // InitializeComponent must run first because it assigns btnActivate and btnBuynow from
            // the XAML, and touching them earlier would throw NullReferenceException.
            InitializeComponent();


            // Every licence call in this window builds its controller from the same tool id and
            // name pair.
            LicenseController tlic = new LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
            // Only a FULL result from this query changes anything, by collapsing both purchase
            // buttons.
            ToolVersion toolversion1 = tlic.GetLicenceStatus(150000);

            if (toolversion1 == ToolVersion.FULL)
            {
                btnActivate.Visibility = Visibility.Collapsed;
                btnBuynow.Visibility = Visibility.Collapsed;
            }

            // This second query picks the button visibility and the status handed to the view
            // model.
            ToolVersion toolversion = tlic.GetLicenceStatus(15);

            // Any status other than FULL or EXPIRED falls to the last branch and is treated as
            // DEMO, with both buttons visible.
            if (toolversion == ToolVersion.FULL)
            {
                this.btnActivate.Visibility = Visibility.Collapsed;
                this.btnBuynow.Visibility = Visibility.Collapsed;

                MainViewModel.Instance.SetVersionStatus(ToolVersion.FULL);
            }
            else if (toolversion == ToolVersion.EXPIRED)
            {
                this.btnActivate.Visibility = Visibility.Visible;
                this.btnBuynow.Visibility = Visibility.Visible;

                MainViewModel.Instance.SetVersionStatus(ToolVersion.EXPIRED);
            }
            else
            {
                this.btnActivate.Visibility = Visibility.Visible;
                this.btnBuynow.Visibility = Visibility.Visible;

                MainViewModel.Instance.SetVersionStatus(ToolVersion.DEMO);
            }
        }

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				// Choosing No sets e.Cancel so the window stays open, while Yes lets the close
				// continue.
				var result = System.Windows.MessageBox.Show("Are you sure you want to exit from the Application?", CToolDetails.ToolTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);


				if (result == MessageBoxResult.No)
				{
					// cancel closing
					e.Cancel = true;
				}
			}
			catch (System.Exception ee)
			{ }
		}

		private void HelpButton_Click(object sender, RoutedEventArgs e)
		{
			// The popup holds the secondary How to Work, Buy, Generate Request File, Activate and
			// Contact Us buttons declared in the XAML.
			HelpPopup.IsOpen = true;
		}

		/// <summary>
		/// Wired to the Buy Now button in the top bar. With UseShellExecute set, Windows hands the
		/// URL to the default browser instead of trying to run it as an executable.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			string url = "https://vendor.example/products/ostpst-duplicate-remover/buy-online";

			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = url,
				UseShellExecute = true   // REQUIRED for URLs
			};
			Process.Start(psi);
		}

		/// <summary>
		/// Opens the contact page in the default browser through the shell, the same way as the
		/// purchase link.
		/// </summary>
		private void Contact_Click(object sender, RoutedEventArgs e)
		{
			string url = "https://vendor.example/contactUs";

			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = url,
				UseShellExecute = true   // REQUIRED for URLs
			};
			Process.Start(psi);
		}

		/// <summary>
		/// Opens the product's how-it-works page in the default browser.
		/// </summary>
		private void HowtoWork_Click(object sender, RoutedEventArgs e)
		{
			string url = "https://vendor.example/products/ostpstduplicate-remover";

			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = url,
				UseShellExecute = true   // REQUIRED for URLs
			};
			Process.Start(psi);
		}

		private void btnGenerateRequestFile_Click(object sender, RoutedEventArgs e)
        {
            LicenseController licenseController = new LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);

            // The request holds one entry for the configured module with lifetime pricing.
            SubscriptionRequestModel model = new SubscriptionRequestModel
            {
                ModuleIndex = CommanConstants.ModuleId,
                ModelName = CommanConstants.ModuleName,
                pricingType = PricingType.LIFETIME
            };
            List<SubscriptionRequestModel> models = new List<SubscriptionRequestModel>();

            models.Add(model);

            // GenerateCustomLicenceRequest writes the request file and returns its path, which is
            // shown to the user so they can send the file to support.
            string filePath = licenseController.GenerateCustomLicenceRequest(models);

            System.Windows.MessageBox.Show("Please share this file with our customer support. \n" + filePath);

        }

        /// <summary>
        /// Wired to the Activate button in the top bar; btnActive_Click runs the same steps for the
        /// Activate button inside the help popup.
        /// </summary>
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                license license = new license();
                license.Owner = this;
                // Owner keeps the licence dialog above this window, and hiding it from the taskbar
                // leaves a single taskbar entry.
                license.ShowInTaskbar = false;
                // ShowDialog blocks until the licence window closes, so the status check below
                // sees any activation made there.
                license.ShowDialog();

                LicenseController tlic = new LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
                // A new controller re-reads the status, and only a FULL result collapses both
                // purchase buttons.
                ToolVersion toolversion1 = tlic.GetLicenceStatus(150000);

                if (toolversion1 == ToolVersion.FULL)
                {
                    btnActivate.Visibility = Visibility.Collapsed;
                    btnBuynow.Visibility = Visibility.Collapsed;
                }
            }
            catch (System.Exception ex)
            { }
        }
        private void btnActive_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                license license = new license();
                license.Owner = this;
                license.ShowInTaskbar = false;
                license.ShowDialog();

                LicenseController tlic = new LicenseController(CommanConstants.ToolId, CommanConstants.ToolName);
                ToolVersion toolversion1 = tlic.GetLicenceStatus(150000);

                if (toolversion1 == ToolVersion.FULL)
                {
                    btnActivate.Visibility = Visibility.Collapsed;
                    btnBuynow.Visibility = Visibility.Collapsed;
                }
            }
            catch (System.Exception ex)
            { }

        }

        /// <summary>
        /// Handler for the Buy button inside the help popup; it opens the same purchase page as
        /// Button_Click.
        /// </summary>
        private void btnbuy_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://vendor.example/products/ostpst-duplicate-remover/buy-online";

            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true   // REQUIRED for URLs
            };

            Process.Start(psi);
        }
    }

}
