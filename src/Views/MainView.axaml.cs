/*
 * Code-behind for the main screen. It reads the file list and options held by a MainViewModel in
 * DataContext, checks the user's choices, and opens the matching split dialog modally over the
 * hosting window. The Loaded handler copies the host window's demo flag into the view model, and
 * the Next handler passes that flag on to each split view model it builds. The other handlers open
 * the activation, offline licence and about dialogs, or confirm and close the host window, setting
 * its Exit flag before calling Close.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using SyviZo.Helpers;
using SyviZo.Models;
using SyviZo.ViewModels;

namespace SyviZo.Views;

public partial class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Copies the box's state onto the PstFile bound to that row, and a null (indeterminate) state
    /// counts as unchecked. Nothing happens unless the view's DataContext is a MainViewModel.
    /// </summary>
    private void CheckBox_Checked(object? sender, RoutedEventArgs e)
    {
        if (DataContext is MainViewModel)
        {
            if (sender is CheckBox checkBox && checkBox.DataContext is PstFile pstFile)
            {
                pstFile.IsChecked = checkBox.IsChecked.GetValueOrDefault();
            }
        }
    }

    /// <summary>
    /// Checks in order: at least one checked file, then non-blank destination text, then the first
    /// checked radio button picks the split mode. Only one branch runs per click.
    /// </summary>
    private async void NextButton_Click(object? sender, RoutedEventArgs e)
    {
        // get main view model
        var mainViewModel = DataContext as MainViewModel;
        if (mainViewModel == null)
            return;

        // The checked files are collected once here, so each branch works from the same list.
        var checkedFiles = mainViewModel.PstFiles.Where(file => file.IsChecked).ToList();

        // empty check
        if (!checkedFiles.Any())
        {
            await MessageBox.ShowAsync((Window)VisualRoot!, "Please select at least one PST file.", "Message",
                false, "OK");
        }
        else if (string.IsNullOrWhiteSpace(destTextBox.Text))
        {
            await MessageBox.ShowAsync((Window)VisualRoot!, "Please select a destination path.", "Message",
                false, "OK");
        }

        else if (rbtnSplitByDate.IsChecked!.Value)
        {
            var destPath = mainViewModel.DestinationPath;
            var window = new SplitByDateWindow()
            {
                DataContext = new SplitByDateViewModel(checkedFiles, destPath!, mainViewModel.Demo)
            };

            await window.ShowDialog((Window)VisualRoot!);
        }
        else if (rbtnSplitByEmailId.IsChecked!.Value)
        {
            var destPath = mainViewModel.DestinationPath;
            // The email-id and folder splits get a new ObservableCollection built from the checked
            // list, while the date split gets the List itself.
            var pstFiles = new ObservableCollection<PstFile>(checkedFiles);

            var window = new SplitByEmailIdWindow()
            {
                DataContext = new SplitByEmailIdViewModel(pstFiles, destPath!, mainViewModel.Demo)
            };

            await window.ShowDialog((Window)VisualRoot!);
        }

        else if (rbtnSplitByFolder.IsChecked!.Value)
        {
            var destPath = mainViewModel.DestinationPath;
            var pstFiles = new ObservableCollection<PstFile>(checkedFiles);

            var window = new SplitByFolderWindow()
            {
                DataContext = new SplitByFolderViewModel(pstFiles, destPath!, mainViewModel.Demo)
            };

            await window.ShowDialog((Window)VisualRoot!);
        }
        else if (rbtnSplitBySize.IsChecked!.Value)
        {
            // A missing value falls back to 1 and the cast drops any fraction, so 2.7 becomes 2.
            // The unit defaults to MB when none is selected.
            var size = (int)numberControl.Value.GetValueOrDefault(1);
            var unit = mainViewModel.SelectedUnit ?? "MB";

            var inputData = new SplitProgressViewModel(new ObservableCollection<PstFile>(checkedFiles),
                mainViewModel.DestinationPath, SplitOption.BySize, mainViewModel.Demo)
            {
                SplitBySizeArgs = new SplitBySizeArgs() { SplitSize = size, SplitUnit = unit }
            };
            var objSplitProgress = new SplitProgressWindow()
            {
                DataContext = inputData
            };
            // In demo mode the progress window is built but never shown, and only the licence
            // message appears.
            if (!mainViewModel.Demo)
            {
                await objSplitProgress.ShowDialog((Window)VisualRoot!);

                // The dialog's Result picks the follow-up message. Ok reports success, Error shows
                // the cancellation text, and any other value shows the window's Error string.
                if (objSplitProgress.Result == Enums.DialogResult.Ok)
                {
                    await MessageBox.ShowAsync((Window)VisualRoot!,
                        "Your data has been exported successfully at the specified location inside the folder named 'NordeLix'.",
                        "Success",
                        false, "OK");
                }
                else if (objSplitProgress.Result == Enums.DialogResult.Error)
                {
                    await MessageBox.ShowAsync((Window)VisualRoot!, "Process cancelled by user.", "Message",
                        false, "OK");
                }
                else
                {
                    await MessageBox.ShowAsync((Window)VisualRoot!, objSplitProgress.Error,
                        "Error",
                        false, "OK");
                }
            }
            else
            {
                await MessageBox.ShowAsync((Window)VisualRoot!, "Please purchase the suitable license to use this feature.", "Message",
                    false, "OK");
            }
        }
    }

    private async void ActivateBtn_Click(object? sender, RoutedEventArgs e)
    {
        var parentWindow = (MainWindow)VisualRoot!;
        if (parentWindow != null)
        {
            // After a successful activation the main window is marked for exit and then closed.
            var activate = new ActivateWindow(parentWindow.tlli);
            await activate.ShowDialog(parentWindow);
            if (activate.Result == Enums.DialogResult.Ok)
            {
                parentWindow.Exit = true;
                parentWindow.Close();
            }
        }
    }

    private void UserControl_Loaded(object? sender, RoutedEventArgs e)
    {
        // The demo flag is copied only when the view sits directly inside a MainWindow. Otherwise
        // Demo keeps the view model's own value.
        if (VisualRoot is MainWindow parentWindow)
        {
            if (DataContext is MainViewModel mainViewModel)
            {
                mainViewModel.Demo = parentWindow.IsDemo;
            }
        }
    }

    private void AboutBtn_Click(object? sender, RoutedEventArgs e)
    {
        var about = new AboutWindow();
        about.ShowDialog((Window)VisualRoot!);
    }

    private async void OfflineActivationBtn_Click(object? sender, RoutedEventArgs e)
    {
        var parentWindow = (MainWindow)VisualRoot!;
        if (parentWindow != null)
        {
            var activate = new OfflineLicenseWindow(parentWindow.tlli);
            await activate.ShowDialog(parentWindow);
            // Unlike online activation, a successful offline activation sets Exit but leaves the
            // window open.
            if (activate.Result == Enums.DialogResult.Ok)
            {
                parentWindow.Exit = true;
            }
        }
    }

    private async void CloseBtn_Click(object? sender, RoutedEventArgs e)
    {
        var parentWindow = VisualRoot as MainWindow;
        if (parentWindow != null)
        {
            var result = await MessageBox.ShowAsync(parentWindow,
                "Are you sure you want to close this application?", "Confirm", true, "Yes");
            // The window closes only when the user confirms with the Ok result.
            if (result == MessageBox.MessageBoxResult.Ok)
            {
                parentWindow.Exit = true;
                parentWindow.Close();
            }
        }
    }
}
