/*
 * Sets the Aspose.Email license and a licensing interface when the window is built. When the
 * window opens, it either runs activation and closes, or sets the caption and demo flag from the
 * loaded license. Closing depends on the Exit flag: a close without it is cancelled and confirmed
 * first, and every path that closes on purpose sets Exit before calling Close.
 */
using Avalonia.Controls;
using Aspose.Email;
using SyviZo.Helpers;
using SyviZo.ViewModels;
using System;
using System.Linq;

namespace SyviZo.Views
{
    public partial class MainWindow : Window
    {
        public TreeksLicensingLibrary2.EasyIntegration.TLLInterface tlli;
        /// <summary>
        /// When true, Window_Closing lets the close go ahead without asking.
        /// </summary>
        public bool Exit;

        public MainWindow()
        {
            InitializeComponent();
            
            // The license is read from an embedded asset stream, which is disposed after
            // SetLicense returns.
            using (var s = ResourceHelper.GetResourceStream("Assets/Aspose.Email.NET.lic"))
            {
                License license = new License();
                license.SetLicense(s);
            }

            tlli = new TreeksLicensingLibrary2.EasyIntegration.TLLInterface(TLLIntegrationHelper.InitChunk, "YOUR_TLL_PRIVATE_KEY", false);
            App.License = tlli;
        }

        /// <summary>
        /// Starts true and is cleared only when Window_Opened finds a non-demo license.
        /// </summary>
        public bool IsDemo = true;

        private async void Window_Opened(object sender, EventArgs e)
        {
            if (tlli != null && tlli.MyLicense == null)
            {
                // With no license loaded, the activation dialog runs, and the window then closes
                // whether or not it returned Ok; Exit is set first so Window_Closing does not ask
                // for confirmation.
                var lic = new ActivateWindow(tlli);
                await lic.ShowDialog(this);
                if(lic.Result != Helpers.Enums.DialogResult.Ok)
                {
                    await MessageBox.ShowAsync(this, "This application can't run without valid license.", "Message");
                }
                this.Exit = true;
                base.Close();
                return;
            }
            else
            {
                if (tlli.MyLicense.IsDemo)
                {
                    this.Title = "NordeLix PST Split Tool v3.2 - Demo Version";
                }
                else
                {
                    IsDemo = false;
                    // Business is checked before Enterprize, so a license listing both shows
                    // Business, and one listing neither shows Personal.
                    var b = tlli.MyLicense.AllowedFeatures.Contains("Business");
                    var e1 = tlli.MyLicense.AllowedFeatures.Contains("Enterprize");
                    this.Title = "NordeLix PST Split Tool v3.2 - " + (b ? "Business License" : (e1 ? "Enterprize License" : "Personal License"));
                }
                // The demo flag reaches the view model only when DataContext is a
                // MainWindowViewModel.
                var data = DataContext as MainWindowViewModel;
                if(data != null)
                {
                    data.IsDemo = IsDemo;
                }
            }
        }

        private async void Window_Closing(object sender, WindowClosingEventArgs e)
        {
            if (!this.Exit)
            {
                // Cancel must be set before the first await, because the closing event finishes
                // once this async void handler yields; after Yes, the second Close comes back here
                // with Exit true and goes through.
                e.Cancel = true;
                if (await MessageBox.ShowAsync(this, "Are you sure you want to close this application?", "Confirm", true, "Yes") == MessageBox.MessageBoxResult.Ok)
                {
                    this.Exit = true;
                    base.Close();
                }
            }
        }
    }
}
