/*
 * Dialog that activates a serial number online through the licensing object its creator passes in.
 * On success it records Ok and closes; on refusal it stays open and shows a message through the
 * view model.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using SyviZo.ViewModels;
using TreeksLicensingLibrary2.EasyIntegration;
using static SyviZo.Helpers.Enums;

namespace SyviZo.Views;

public partial class ActivateWindow : Window
{
    private readonly TLLInterface tlli;
    private readonly ActivateWindowViewModel viewModel = new();

    /// <summary>
    /// Ok once the serial is activated; closing the window otherwise leaves None.
    /// </summary>
    public DialogResult Result { get; private set; }

    public ActivateWindow(TLLInterface tlli)
    {
        InitializeComponent();
        this.tlli = tlli;
        DataContext = viewModel;
    }

    private void ActivateBtn_Click(object? sender, RoutedEventArgs e)
    {
        // The serial comes from the text bound in the view model; the call's result alone decides
        // between closing and showing the message.
        if (tlli.ActivateOnline(viewModel.SerialNumber))
        {
            Result = DialogResult.Ok;
            Close();
        }
        else
        {
            // Staying open lets the user correct the serial and try again, and Result keeps its
            // earlier value.
            viewModel.ActivationMessage = "The serial number could not be activated.";
        }
    }

    private void CloseBtn_Click(object? sender, RoutedEventArgs e) => Close();

    private void Border_PointerPressed(object? sender, PointerPressedEventArgs e) => BeginMoveDrag(e);
}
