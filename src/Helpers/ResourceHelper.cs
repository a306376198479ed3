/*
 * Opens embedded resources and Avalonia assets as streams, and restarts the app by launching its
 * own executable and then shutting the desktop lifetime down.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SyviZo.Helpers
{
    public static class ResourceHelper
    {
        public static Stream GetResourceStream(string resourcePath)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The manifest name is the assembly name with spaces turned to underscores, a dot,
            // then the path with slashes turned to dots, so "Assets/a.txt" becomes
            // "<name>.Assets.a.txt".
            string resourceName = assembly.GetName().Name.Replace(" ", "_") + "." + resourcePath.Replace("/", ".");

            return assembly.GetManifestResourceStream(resourceName);
        }
        public static Stream GetAssetStream(string uri)
        {
            return AssetLoader.Open(new Uri(uri));
        }

        public static void RestartApplication()
        {
            // Restart the application
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            // Close Avalonia Application.
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Outside a classic desktop lifetime nothing is shut down, so the old and new
                // instances both keep running.
                desktop.Shutdown();
            }
        }
    }
}
