using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using SyviZo.Helpers;
using static SyviZo.Helpers.Enums;
using SyviZo.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyviZo.Views;

public partial class SplitByEmailIdWindow : Window
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SplitByEmailIdWindow"/> class.
    /// </summary>
    public SplitByEmailIdWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Handles the click event for the "Split" button to start the splitting process.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private async void SplitBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is SplitByEmailIdViewModel viewModel)
        {
            // An empty list and a list with nothing ticked get separate messages, so the empty
            // case is checked first.
            if (viewModel.DataGridItems.Count == 0)
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, "Please add email addresses to the list below.", "Message", okButtonText: "OK");
                return;
            }

            if (!viewModel.DataGridItems.Any(item => item.IsChecked))
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, "Please select at least one email address.", "Message", okButtonText: "OK");
                return;
            }

            // Create a new instance of the SplitProgressViewModel
            var splitProgressViewModel = new SplitProgressViewModel(viewModel.Files, viewModel.DestinationPath, SplitOption.ByEmail, viewModel.Demo);
            // The progress view model gets the same collection instance, not a copy, including
            // rows that are not ticked.
            splitProgressViewModel.SplitByEmailArgs = new Models.SplitByEmailArgs
            {
                DataGridItems = viewModel.DataGridItems,
            };

            // In demo mode the split only starts after the notification dialog closes with Ok. Any
            // other result leaves this window open without splitting.
            if (viewModel.Demo)
            {
                var notificationWindow = new NotificationWindow(App.License);
                await notificationWindow.ShowDialog(this.VisualRoot as Window);
                if (notificationWindow.Result == DialogResult.Ok)
                {
                    viewModel.Demo = true;
                }
                else
                {
                    return;
                }
            }


            var splitProgressWindow = new SplitProgressWindow()
            {
                DataContext = splitProgressViewModel
            };

            // The dialog is awaited, so the result checks below run only after the progress window
            // closes.
            await splitProgressWindow.ShowDialog(this);

            // Ok reports success, Error shows the cancellation message, and every other result
            // shows the window's Error text.
            if (splitProgressWindow.Result == DialogResult.Ok)
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, "Your data has been exported successfully at the specified location inside the folder named 'NordeLix'.", "Success", okButtonText: "OK");
            }
            else if (splitProgressWindow.Result == DialogResult.Error)
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, "Process cancelled by user.", "Message", okButtonText: "OK");
            }
            else
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, splitProgressWindow.Error, "Error", okButtonText: "OK");
            }
        }
    }

    /// <summary>
    /// Handles the click event for the "Add Email Address" button to add email addresses to the DataGrid.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private async void AddEmailAddressBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is SplitByEmailIdViewModel viewModel)
        {
            // Null, empty or whitespace-only input is rejected before splitting.
            if (string.IsNullOrWhiteSpace(viewModel.SearchText))
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, "Please enter at least one email address.", "Message", okButtonText: "OK");
                return;
            }

            var emailAddresses = viewModel.SearchText.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());

            // Addresses are added one by one, so when a later entry fails validation, the entries
            // before it stay in the list. The search text is then left as typed.
            foreach (var email in emailAddresses)
            {
                if (string.IsNullOrEmpty(email))
                {
                    await MessageBox.ShowAsync(this.VisualRoot as Window, "Please enter at least one email address.", "Message", okButtonText: "OK");
                    return;
                }

                if (!IsValidEmail(email))
                {
                    await MessageBox.ShowAsync(this.VisualRoot as Window, "Invalid email address.", "Message", okButtonText: "OK");
                    return;
                }

                if (!viewModel.DataGridItems.Any(x => x.EmailAddress?.Equals(email, StringComparison.OrdinalIgnoreCase) == true))
                {
                    viewModel.DataGridItems.Add(new Models.DateSplitFilter() { EmailAddress = email, IsChecked = true, FileName = viewModel.SelectedFileName });
                }
            }

            viewModel.SearchText = string.Empty;
        }
    }

    /// <summary>
    /// Validates whether the provided email address is valid.
    /// </summary>
    /// <param name="email">The email address to validate.</param>
    /// <returns>True if the email address is valid; otherwise, false.</returns>
    private bool IsValidEmail(string email)
    {
        try
        {
            var emailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            return Regex.IsMatch(email, emailPattern);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Handles the PointerPressed event of the border.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private void Border_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }

    /// <summary>
    /// Handles the Click event of the cancel button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        // This handler serves both the title-bar dismiss button and the Cancel button.
        this.Close();
    }
}
