using System;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Controls;
using Avalonia;

namespace SyviZo.ViewModels
{
    public partial class AboutWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The sender argument is not used; the command only asks the shell to open the fixed site
        /// address.
        /// </summary>
        [RelayCommand]
        public void WebsiteTileClicked(object sender)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://www.nordelix.example",
                    UseShellExecute = true
                });
            }
            catch (Exception) 
            {
            }
        }

        [RelayCommand]
        public void SalesTileClicked(object sender)
        {
            try
            {
                string SalesEmail = "sales@nordelix.example";
                // The mailto: prefix makes the shell pass the address to the default mail handler
                // instead of a browser.
                string Url = "mailto:" + SalesEmail;

                Process.Start(new ProcessStartInfo
                {
                    FileName = Url,
                    UseShellExecute = true
                });
            }
            catch (Exception) { }
        }

        [RelayCommand]
        public void SupportTileClicked(object sender)
        {
            try
            {
                string SupportEmail = "support@nordelix.example";
                string Url = "mailto:" + SupportEmail;

                Process.Start(new ProcessStartInfo
                {
                    FileName = Url,
                    UseShellExecute = true
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Generates a bindable ProductName property; these three text values are fixed defaults,
        /// and nothing in this class changes them.
        /// </summary>
        [ObservableProperty]
        private string _productName = "NordeLix PST Split Tool";

        [ObservableProperty]
        private string _version = "3.2.0";

        [ObservableProperty]
        private string _copyright = "© 2025 NordeLix Software (P) LTD. All rights reserved";

        public AboutWindowViewModel()
        {
        }

        [RelayCommand]
        private void OpenLink(string link)
        {
            // A null link is ignored; any other string, whether a web address or a file path, goes
            // straight to the shell.
            if (link is not null)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = link,
                        UseShellExecute = true
                    });
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
