/*
 * Code-behind only loads the summary layout from XAML and adds no behavior.
 */
using System.Windows.Controls;

namespace PstRemover.Views
{
    public partial class SummaryView : UserControl
    {
        public SummaryView()
        {
            InitializeComponent();
        }
    }
}
