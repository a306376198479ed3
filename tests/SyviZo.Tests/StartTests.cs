/*
 * Starts the program's main window as a user would and checks that activation, the licence refusal
 * and the close confirmation each decide whether the window stays open.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using SyviZo.ViewModels;
using SyviZo.Views;
using Xunit;

namespace SyviZo.Tests;

public class StartTests
{
    /// <summary>
    /// The main window as the program's start opens it.
    /// </summary>
    private static MainWindow Start()
    {
        var main = new MainWindow { DataContext = new MainViewModel() };
        main.Show();
        // Pumping lets the activation dialog, which opening the main window brings up, appear as
        // its only owned window.
        UI.Pump();
        return main;
    }

    [AvaloniaFact]
    public void Start_ShowsActivation_RefusesSerial_AndEndsWithoutLicence()
    {
        var main = Start();

        var activate = Assert.IsType<ActivateWindow>(main.OwnedWindows.Single());
        UI.Find<TextBox>(activate).Text = "1234-5678";
        UI.Click(activate, "Activate");
        // A refused serial keeps the activation dialog open with an error.
        Assert.True(activate.IsVisible);
        Assert.Contains("The serial number could not be activated.", UI.Texts(activate));

        UI.Click(activate, "Cancel");
        // Cancelling activation replaces the dialog with a single licence message box.
        var box = Assert.IsType<MessageBox>(main.OwnedWindows.Single());
        Assert.Contains("This application can't run without valid license.", UI.Texts(box));
        UI.Click(box, "OK");
        Assert.False(main.IsVisible);
    }

    [AvaloniaFact]
    public void Close_AsksFirst_ThenEndsTheProgram()
    {
        var main = Start();
        UI.Click(main.OwnedWindows.Single(), "Cancel");

        main.Close();
        // Main can now own more than one message box, since the licence box from cancelling was
        // not closed.
        var box = main.OwnedWindows.OfType<MessageBox>().Last();
        Assert.Contains("Are you sure you want to close this application?", UI.Texts(box));
        UI.Click(box, "Cancel");
        Assert.True(main.IsVisible);

        UI.Click(main, "Close");
        UI.Click(main.OwnedWindows.OfType<MessageBox>().Last(), "Yes");
        Assert.False(main.IsVisible);
    }
}
