/*
 * Shows a notification dialog that records in Result which button closed it, so the owner can read
 * it afterwards. The demo and close buttons set Ok or Cancel and then close. The activate button
 * opens ActivateWindow modally with the same licensing interface and ends the whole process when
 * activation reports Ok.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using static SyviZo.Helpers.Enums;
using TreeksLicensingLibrary2.EasyIntegration;

namespace SyviZo.Views;

public partial class NotificationWindow : Window
{
    public DialogResult Result { get; private set; }

    TLLInterface tli = new TLLInterface();

    public NotificationWindow(TLLInterface tlli)
    {
        InitializeComponent();
        tli = tlli;
    }

    private void DemoBtn_Click(object sender, RoutedEventArgs e)
    {
        Result = DialogResult.Ok;
        Close();
    }

    private async void ActivateBtn_Click(object sender, RoutedEventArgs e)
    {
        // Result stays None if activation does not succeed and the window is closed some other
        // way.
        Result = DialogResult.None;
        ActivateWindow act = new ActivateWindow(tli);
        await act.ShowDialog(VisualRoot as Window ?? throw new InvalidOperationException());

        if (act.Result == DialogResult.Ok)
        {
            System.Environment.Exit(0);
        }
    }

    private void CloseBtn_Click(object sender, RoutedEventArgs e)
    {
        Result = DialogResult.Cancel;
        Close();
    }

    private void Border_PointerPressed(object sender, PointerPressedEventArgs e) => BeginMoveDrag(e);
}
