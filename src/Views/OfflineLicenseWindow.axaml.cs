/*
 * Dialog for offline activation. It shows this machine's hardware ID from the licensing object,
 * copies that ID or the activation e-mail to the clipboard, lets the user pick a licence file, and
 * hands that path to ActivateOffline. Only a successful activation sets Result to Ok and closes
 * the window; a refusal shows a message box and keeps it open.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using SyviZo.ViewModels;
using TreeksLicensingLibrary2.EasyIntegration;
using static SyviZo.Helpers.Enums;

namespace SyviZo.Views;

public partial class OfflineLicenseWindow : Window
{
    private readonly TLLInterface tlli;
    private readonly OfflineLicenseViewModel viewModel = new();

    /// <summary>
    /// Ok only when the licence file is activated.
    /// </summary>
    public DialogResult Result { get; private set; }

    public OfflineLicenseWindow(TLLInterface tlli)
    {
        InitializeComponent();
        this.tlli = tlli;
        // Read once, when the window is built; the copy button copies this stored value.
        viewModel.HardwareID = tlli.HardwareID;
        DataContext = viewModel;
    }

    private async void CopyHardwareIDBtn_Click(object? sender, RoutedEventArgs e)
    {
        await Clipboard!.SetTextAsync(viewModel.HardwareID);
        // Set only after the awaited copy has finished, so the view model learns of the copy once
        // it has happened.
        viewModel.IsHardwareIDCopied = true;
    }

    private async void CopyActivationEmailBtn_Click(object? sender, RoutedEventArgs e)
    {
        await Clipboard!.SetTextAsync(viewModel.ActivationEmail);
        viewModel.IsActivationEmailCopied = true;
    }

    private async void BrowseBtn_Click(object? sender, RoutedEventArgs e)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions { Title = "Select License File" });
        // A cancelled picker returns no files, so the earlier path is kept.
        if (files.FirstOrDefault() is { } file)
        {
            viewModel.LicenseFilePath = file.Path.LocalPath;
        }
    }

    private async void ActivateBtn_Click(object? sender, RoutedEventArgs e)
    {
        if (tlli.ActivateOffline(viewModel.LicenseFilePath))
        {
            Result = DialogResult.Ok;
            Close();
        }
        else
        {
            await MessageBox.ShowAsync(this, "The license file could not be activated.", "Message");
        }
    }

    private void CloseBtn_Click(object? sender, RoutedEventArgs e) => Close();

    private void Border_PointerPressed(object? sender, PointerPressedEventArgs e) => BeginMoveDrag(e);
}
