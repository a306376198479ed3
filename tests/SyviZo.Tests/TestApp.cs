/*
 * Points the headless test runner at the program's own App, run on Avalonia's headless platform.
 */
using Avalonia;
using Avalonia.Headless;
using SyviZo;

[assembly: AvaloniaTestApplication(typeof(SyviZo.Tests.TestApp))]

namespace SyviZo.Tests;

public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
