/*
 * Holds the activation window's state as two bindable strings: a prompt message and the serial
 * number the user types, which starts empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SyviZo.Views;
using TreeksLicensingLibrary2.License2;

namespace SyviZo.ViewModels
{
    internal partial class ActivateWindowViewModel : ViewModelBase
    {
        [ObservableProperty]
        private string _activationMessage = "Activate purchased license";

        [ObservableProperty]
        private string _serialNumber = "";

        public ActivateWindowViewModel()
        {

        }
    }
}
