using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using SyviZo.ViewModels;
using SyviZo.Views;
using Xunit;

namespace SyviZo.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void Start_ShowsActivation_RefusesSerial_AndEndsWithoutLicence()
    {
        var main = new MainWindow { DataContext = new MainViewModel() };
        var closed = false;
        main.Closed += (_, _) => closed = true;
        main.Show();
        UI.Pump();

        var activate = Assert.IsType<ActivateWindow>(main.OwnedWindows.Single());
        UI.Find<TextBox>(activate).Text = "1234-5678";
        UI.Click(activate, "Activate");
        Assert.True(activate.IsVisible);
        Assert.Contains("The serial number could not be activated.", UI.Texts(activate));

        UI.Click(activate, "Cancel");
        var box = Assert.IsType<MessageBox>(main.OwnedWindows.Single());
        Assert.Contains("This application can't run without valid license.", UI.Texts(box));
        UI.Click(box, "OK");
        Assert.True(closed);
    }
}
