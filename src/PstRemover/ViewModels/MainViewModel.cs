/*
 * Root view model that holds the page shown in the main window and the license status shown to the
 * user. Its constructor publishes itself as the static Instance before building the home page, so
 * the home page's Next command can swap in a ViewPageViewModel through Instance. It then applies
 * the Aspose.Email license. SetVersionStatus sets the status text and its brush together.
 */
using LicenseApi;
using PstRemover.Core;
using PstRemover.loggers;
using PstRemover.Views;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace PstRemover.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private object _currentView;
        public RelayCommand NextCommand { get; set; }
        public RelayCommand BackCommand { get; set; }
        private int _currentIndex;

        /// <summary>
        /// Set by the constructor; if more than one MainViewModel is created, the last one wins.
        /// </summary>
        public static MainViewModel Instance { get; private set; }

        /// <summary>
        /// Other view models change the page by assigning here, and the change notice is raised on
        /// every set, even for the same value.
        /// </summary>
        public object CurrentView
        {
            get { return _currentView; }
            set
            {
                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
            }
        }

        public RelayCommand AboutCommand { get; set; }

        /// <summary>
        /// Opens the about window modally and keeps it off the taskbar; the parameter is not used,
        /// and the call returns when the window closes.
        /// </summary>
        private void About(object parameter)
        {
            aboutus win = new aboutus();

            win.ShowInTaskbar = false;

            win.ShowDialog();
        }

        public HomeViewModel HomePage { get; private set; }
        public ViewPageViewModel ViewPage { get; set; }
        public SummaryViewModel SummaryPage { get; set; }
        public MainViewModel()
        {
            // Set before anything else, so Instance is ready by the time the home page's Next
            // command uses it.
            Instance = this;

            

            HomePage = new HomeViewModel();
            _currentIndex = 0;
            CurrentView = HomePage;
            AboutCommand = new RelayCommand(About);
            setAsposeLic();
        }

        /// <summary>
        /// Reads the license from an XML string held in memory and hands it to Aspose.Email as a
        /// UTF-8 stream. Any failure is logged and swallowed, so construction still finishes and
        /// the window opens.
        /// </summary>
        private void setAsposeLic()
        {
            try
            {
                Aspose.Email.License asposeLicense = new Aspose.Email.License();

                string xmlLicense = @"<?xml version=""1.0""?>
 <License>
  <Data>
    <LicensedTo>india</LicensedTo>
    <EmailTo>licensee@mail.example</EmailTo>
    <LicenseType>Developer OEM</LicenseType>
    <LicenseNote>1 Developer And Unlimited Deployment Locations</LicenseNote>
    <OrderID>YOUR_ORDER_ID</OrderID>
    <UserID>YOUR_USER_ID</UserID>
    <OEM>This is a redistributable license</OEM>
    <Products>
      <Product>Aspose.Total Product Family</Product>
    </Products>
    <EditionType>Professional</EditionType>
    <SerialNumber>YOUR_SERIAL_NUMBER</SerialNumber>
    <SubscriptionExpiry>20270720</SubscriptionExpiry>
    <LicenseExpiry>20260820</LicenseExpiry>
    <ExpiryNote>This is a temporary license for non-commercial use only and it will expire on 2026-08-20</ExpiryNote>
    <LicenseVersion>3.0</LicenseVersion>
    <LicenseInstructions>https://purchase.aspose.com/policies/use-license</LicenseInstructions>
  </Data>
  <Signature>YOUR_LICENSE_SIGNATURE</Signature>
</License>";

                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlLicense));
                asposeLicense.SetLicense(ms);
            }
            catch(Exception ex)
            {
                CLogger.GetObject().WriteLog(ex.Message, 73);
            }
        }

        private string _versionStatusText;

        public string VersionStatusText
        {
            get { return _versionStatusText; }
            set
            {
                _versionStatusText = value;
                OnPropertyChanged(nameof(VersionStatusText));
            }
        }

        private Brush _versionStatusBrush;

        public Brush VersionStatusBrush
        {
            get { return _versionStatusBrush; }
            set
            {
                _versionStatusBrush = value;
                OnPropertyChanged(nameof(VersionStatusBrush));
            }
        }

        /// <summary>
        /// Professional gives green text, LicenseExpired gives blue, and any other value falls
        /// through to the Demo text in red. Text and brush are always set as a pair.
        /// </summary>
        public void SetVersionStatus(ToolVersion toolVersion)
        {
            if (toolVersion == ToolVersion.Professional)
            {
                VersionStatusText = $"You are using Professional Version.";
                VersionStatusBrush = System.Windows.Media.Brushes.Green;
            }
            else if (toolVersion == ToolVersion.LicenseExpired)
            {
                VersionStatusText = $"Your license has expired.";
                VersionStatusBrush = System.Windows.Media.Brushes.Blue;
            }
            else
            {
                VersionStatusText = $"You are using Demo Version.";
                VersionStatusBrush = System.Windows.Media.Brushes.Red;
            }
        }
    }
}
