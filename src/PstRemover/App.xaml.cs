using LicenseApi;
using PstRemover.Models;
using PstRemover.ViewModels;
using System.Windows;
using Color = System.Windows.Media.Color;

namespace PstRemover
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
