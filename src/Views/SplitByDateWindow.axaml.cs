/*
 * Runs the split-by-date dialog. It checks the view model's grid items and date range, then builds
 * a progress view model that carries the split arguments. In demo mode it first shows a
 * notification dialog. It then runs the split in a modal progress window and reports the outcome
 * in a message box. The window can also be dragged by its border and closed with the cancel
 * button.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SyviZo.Helpers;
using static SyviZo.Helpers.Enums;
using SyviZo.ViewModels;

namespace SyviZo.Views
{
    public partial class SplitByDateWindow : Window
    {
        public SplitByDateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless DataContext is a SplitByDateViewModel. The checks run in order,
        /// empty grid first and then missing dates, and each shows a message and returns before any
        /// other window opens.
        /// </summary>
        private async void SplitDataBtn_Click(object sender, RoutedEventArgs e)
        {
            SplitByDateViewModel? viewModel = DataContext as SplitByDateViewModel;
            if (viewModel != null)
            {
                // A null checkbox state counts as unchecked, so no separate files are requested.
                bool isChecked = CreateSeparateFileCheckbox.IsChecked ?? false;

                var dataGridItems = viewModel.DataGridItems;
                if (dataGridItems.Count == 0)
                {
                    MessageBox.ShowAsync(VisualRoot as Window ?? new Window(), "Please click on add button to add data.", "Message");
                    return;
                }

                if (!viewModel.StartDate.HasValue || !viewModel.EndDate.HasValue)
                {
                    MessageBox.ShowAsync(VisualRoot as Window ?? new Window(), "Please select both start and end dates.", "Message");
                    return;
                }

                // The dates are offset-aware values here; .DateTime drops the offset and keeps the
                // clock time.
                DateTime startDate = viewModel.StartDate.Value.DateTime;
                DateTime endDate = viewModel.EndDate.Value.DateTime;

                var progressViewModel = new SplitProgressViewModel(viewModel.Files, viewModel.DestinationPath, SplitOption.ByDate, viewModel.Demo);

                progressViewModel.SplitByDateArgs = new Models.SplitByDateArgs
                {
                    StartDate = startDate,
                    EndDate = endDate,
                    DataGridFiles = dataGridItems,
                    IsSeparateFile = isChecked
                };

                // In demo mode the notification dialog decides whether to go on. Only an Ok result
                // continues; any other result returns before the progress window opens.
                if (viewModel.Demo)
                {
                    NotificationWindow notificationWindow = new NotificationWindow(App.License);

                    await notificationWindow.ShowDialog(VisualRoot as Window ?? new Window());

                    if (notificationWindow.Result == Helpers.Enums.DialogResult.Ok)
                    {
                        viewModel.Demo = true;
                    }
                    else
                    {
                        return;
                    }
                }

                var splitProgressWindow = new SplitProgressWindow
                {
                    DataContext = progressViewModel
                };
                // Awaiting ShowDialog keeps this handler paused until the progress window closes,
                // so Result and Error are read only after the split finishes.
                await splitProgressWindow.ShowDialog(this);
                if (splitProgressWindow.Result == Helpers.Enums.DialogResult.Ok)
                {
                    await MessageBox.ShowAsync(VisualRoot as Window ?? new Window(), "Your data has been exported successfully at the specified location inside the folder named 'NordeLix'.", "Success");
                }
                else if (splitProgressWindow.Result == Helpers.Enums.DialogResult.Error)
                {
                    await MessageBox.ShowAsync(VisualRoot as Window ?? new Window(), "Process cancelled by user.", "Message");
                }
                else
                {
                    // Any result other than Ok or Error shows the progress window's own Error
                    // text.
                    await MessageBox.ShowAsync(VisualRoot as Window ?? new Window(), splitProgressWindow.Error, "Error");
                }
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Starts a window drag when the pointer is pressed on the border.
        /// </summary>
        private void Border_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
        }
    }
}
