/*
 * Holds the main window's bindable state in CommunityToolkit [ObservableProperty] fields, each of
 * which generates a public property that raises change notifications. It also exposes commands
 * generated from the [RelayCommand] methods. When a dropped file exists on disk, its local path is
 * stored in SelectedFolder. The app-level commands reach the classic desktop lifetime through
 * Application.Current, either to shut the app down or to open the registration form through the
 * main window.
 */
using System.Collections.Generic;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SyviZo.Helpers;
using static SyviZo.Helpers.Enums;
using SyviZo.Views;

namespace SyviZo.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        [ObservableProperty]
        private bool _isLoading;

        [ObservableProperty]
        private bool _isMainContentVisible = true;

        [ObservableProperty]
        private double _borderThickness = 2;

        [ObservableProperty]
        private bool _isBrowsed;

        [ObservableProperty]
        private bool _isPrefixEnabled;

        [ObservableProperty]
        private string? _outputDirectory;

        [ObservableProperty]
        private string? _fileNamePrefix;

        [ObservableProperty]
        private string? _selectedFolder;

        [ObservableProperty]
        private string _searchText = string.Empty;

        [ObservableProperty]
        private ExportType _selectedExportType;

        [ObservableProperty]
        private ProgressBarStyle _selectedProgressBarStyle;

        /// <summary>
        /// These getter-only lists keep the same instances for the view model's lifetime.
        /// List&lt;T&gt; raises no collection-change notifications, so items added later would not
        /// reach bound controls.
        /// </summary>
        public List<string> FileTypes { get; } = ["MSG", "EML"];
        public List<ProgressBarStyle> ProgressBarStyles { get; } = [ProgressBarStyle.Modern, ProgressBarStyle.Classic];


        public void DragDrop(object? sender, DragEventArgs e)
        {
            // Returns early when the drag data carries no file; the property pattern also binds
            // the non-null result to file.
            if (e.DataTransfer.TryGetFile() is not { } file) return;
            // Drops that are not existing files are ignored, since File.Exists returns false for
            // directories and missing paths.
            if (!File.Exists(file.Path.LocalPath)) return;

            SelectedFolder = file.Path.LocalPath;
        }

        [RelayCommand]
        private void Browse()
        {

        }

        [RelayCommand]
        private void Export()
        {

        }

        [RelayCommand]
        private void DeactivateLicense()
        {

        }

        [RelayCommand]
        private void CloseApp()
        {
            // Shutdown exists only on the classic desktop lifetime, so under any other lifetime,
            // or with no current Application, the command does nothing.
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop) return;

            desktop.Shutdown();
        }

        [RelayCommand]
        private void ShowRegistrationForm()
        {
            // Proceeds only when the main window is a MainWindow. The form is opened through that
            // window's tlli instance, and the main window is reactivated afterwards so it regains
            // focus.
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime { MainWindow: MainWindow window }) return;

            window.tlli.GUI_OpenRegistrationForm(false);
            window.Activate();
        }
    }
}
