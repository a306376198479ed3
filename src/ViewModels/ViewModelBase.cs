/*
 * Shared base for the view models; adds nothing to ObservableObject's property change
 * notification.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SyviZo.ViewModels
{
    public class ViewModelBase : ObservableObject
    {
    }
}
