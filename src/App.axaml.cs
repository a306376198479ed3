/*
 * Loads the app's XAML resources, then, only when it runs under a classic desktop lifetime, makes
 * a main window bound to a new MainViewModel the app's main window. Under any other lifetime no
 * window is made here.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using SyviZo.ViewModels;
using SyviZo.Views;
using TreeksLicensingLibrary2.EasyIntegration;

namespace SyviZo
{
    public partial class App : Application
    {
        /// <summary>
        /// Set by MainWindow; the split windows hand it to the demo notice.
        /// </summary>
        public static TLLInterface License { get; set; }

        public override void Initialize()
        {
            // Load must run before any window is built that uses the styles and resources from
            // App.axaml.
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.MainWindow = new MainWindow { DataContext = new MainViewModel() };
            }
            base.OnFrameworkInitializationCompleted();
        }
    }
}
