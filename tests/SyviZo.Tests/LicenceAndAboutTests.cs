/*
 * Headless UI tests of the offline licence dialog and the about dialog. The first test opens the
 * licence dialog over an owner window, using the main window's licensing object, and checks the
 * shown IDs, the copy to the clipboard and the refused activation. The second test opens the about
 * dialog from the main view's second tab and checks its texts.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using SyviZo.Helpers;
using SyviZo.Views;
using Xunit;

namespace SyviZo.Tests;

public class LicenceAndAboutTests
{
    [AvaloniaFact]
    public void OfflineActivation_ShowsAndCopiesTheIds_RefusesTheLicenceFile()
    {
        var main = new MainWindow();
        var owner = new Window();
        owner.Show();
        var window = new OfflineLicenseWindow(main.tlli);
        // The dialog's task is not awaited, so the test can drive the dialog while it is open.
        _ = window.ShowDialog(owner);
        UI.Pump();
        var boxes = window.GetVisualDescendants().OfType<TextBox>().Select(t => t.Text).ToList();
        Assert.Equal([main.tlli.HardwareID, "support@vendor.example"], boxes.Take(2));
        Assert.DoesNotContain(window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Copied" && t.IsEffectivelyVisible);

        UI.Click(window, "Copy");
        Assert.Equal(main.tlli.HardwareID, window.Clipboard!.GetTextAsync().Result);
        Assert.Single(window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Copied" && t.IsEffectivelyVisible);

        // ActivateOffline returns false for any path, so the error message must appear.
        UI.Click(window, "Activate");
        Assert.Equal("The license file could not be activated.", UI.Message(window));
        Assert.True(window.IsVisible);
        // A refused activation leaves Result at its default, which must not be Ok, and the window
        // stays shown.
        Assert.NotEqual(Enums.DialogResult.Ok, window.Result);
        UI.CloseAll(owner);
    }

    [AvaloniaFact]
    public void About_ShowsProductVersionAndCopyright()
    {
        var (host, _) = UI.Main(Pst.Dir(), true);
        host.GetVisualDescendants().OfType<TabControl>().Single().SelectedIndex = 1;
        UI.Pump();
        UI.Click(host, "About Us");
        var texts = UI.Texts(UI.Dialog<AboutWindow>(host)).ToList();
        Assert.Contains("NordeLix PST Split Tool", texts);
        Assert.Contains("Version 3.2.0", texts);
        Assert.Contains("© 2025 NordeLix Software (P) LTD. All rights reserved", texts);
        Assert.Contains("Support", texts);
        UI.CloseAll(host);
    }
}
