/*
 * Base of every view model. It takes OnPropertyChanged and SetProperty from ObservableObject
 * and adds nothing of its own.
 */

namespace PstRemover.Core
{
    public class ViewModelBase : ObservableObject
    {
    }
}
