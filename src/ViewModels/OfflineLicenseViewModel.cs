/*
 * Holds the bindable fields for offline license activation: a preset contact email, a hardware ID,
 * a license file path, and two boolean flags named for copying the ID and the email.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SyviZo.ViewModels {
    internal partial class OfflineLicenseViewModel : ViewModelBase {

        [ObservableProperty]
        private string _activationEmail = "support@vendor.example";

        [ObservableProperty]
        private string _hardwareID = "";

        [ObservableProperty]
        private string _licenseFilePath = "";

        [ObservableProperty]
        private bool _isHardwareIDCopied;

        [ObservableProperty]
        private bool _isActivationEmailCopied;

        public OfflineLicenseViewModel() {
        }

    }
}
