/*
 * Exposes one bindable flag, IsDemo, which starts false; nothing here sets it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SyviZo.Views;

namespace SyviZo.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        [ObservableProperty]
        public bool isDemo;
        public MainWindowViewModel()
        {
        }
    }
}
