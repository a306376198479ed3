/*
 * Holds two bindable strings for online activation: a message preset to a fixed prompt and a
 * serial number that starts empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SyviZo.ViewModels {
    internal partial class OnlineLicenseViewModel:ViewModelBase {

        [ObservableProperty]
        private string _activationMessage = "Activate purchased license";

        [ObservableProperty]
        private string _serialNumber = "";

        public OnlineLicenseViewModel() {

        }
    }
}
