/*
 * Collects the brushes defined by the app's Fluent theme and exposes them as name and brush pairs
 * for a list. The constructor calls AddColors, which reads every SolidColorBrush from the theme
 * dictionaries through GetSystemColorsAsync and appends each one to Colors. Because
 * GetSystemColorsAsync never awaits, its task is already finished and Colors is filled before the
 * constructor returns. PopulateColors offers a second path that looks up a fixed set of system
 * color keys through AddColor.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Themes.Fluent;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SyviZo.ViewModels
{
    public class SystemColorListViewModel : ViewModelBase
    {
        public ObservableCollection<ColorInfo> Colors { get; set; }

        public SystemColorListViewModel()
        {
            Colors = new ObservableCollection<ColorInfo>();
            AddColors();
        }
        /// <summary>
        /// Each key is resolved for the current theme variant; AddColor skips any key that does not
        /// resolve.
        /// </summary>
        private void PopulateColors()
        {
            AddColor("SystemAccentColor (Light)", "SystemAccentColor");
            AddColor("SystemAltHighColor (Light)", "SystemAltHighColor");
            AddColor("SystemAltLowColor (Light)", "SystemAltLowColor");
            AddColor("SystemAltMediumColor (Light)", "SystemAltMediumColor");
            AddColor("SystemAltMediumHighColor (Light)", "SystemAltMediumHighColor");
            AddColor("SystemAltMediumLowColor (Light)", "SystemAltMediumLowColor");
            AddColor("SystemBaseHighColor (Light)", "SystemBaseHighColor");
            AddColor("SystemBaseLowColor (Light)", "SystemBaseLowColor");
            AddColor("SystemBaseMediumColor (Light)", "SystemBaseMediumColor");
            AddColor("SystemBaseMediumHighColor (Light)", "SystemBaseMediumHighColor");
            AddColor("SystemBaseMediumLowColor (Light)", "SystemBaseMediumLowColor");
            AddColor("SystemChromeAltLowColor (Light)", "SystemChromeAltLowColor");
            AddColor("SystemChromeBlackHighColor (Light)", "SystemChromeBlackHighColor");
            AddColor("SystemChromeBlackLowColor (Light)", "SystemChromeBlackLowColor");
            AddColor("SystemChromeBlackMediumLowColor (Light)", "SystemChromeBlackMediumLowColor");
            AddColor("SystemChromeBlackMediumColor (Light)", "SystemChromeBlackMediumColor");
            AddColor("SystemChromeDisabledHighColor (Light)", "SystemChromeDisabledHighColor");
            AddColor("SystemChromeDisabledLowColor (Light)", "SystemChromeDisabledLowColor");
            AddColor("SystemChromeHighColor (Light)", "SystemChromeHighColor");
            AddColor("SystemChromeLowColor (Light)", "SystemChromeLowColor");
            AddColor("SystemChromeMediumColor (Light)", "SystemChromeMediumColor");
            AddColor("SystemChromeMediumLowColor (Light)", "SystemChromeMediumLowColor");
            AddColor("SystemChromeWhiteColor (Light)", "SystemChromeWhiteColor");
            AddColor("SystemListLowColor (Light)", "SystemListLowColor");
            AddColor("SystemListMediumColor (Light)", "SystemListMediumColor");
            AddColor("SystemErrorTextColor (Light)", "SystemErrorTextColor");
            AddColor("SystemBackgroundColor (Light)", "SystemBackgroundColor");
            AddColor("SystemForegroundColor (Light)", "SystemForegroundColor");
            AddColor("SystemHighlightColor (Light)", "SystemHighlightColor");
            AddColor("SystemTextColor (Light)", "SystemTextColor");
        }
        /// <summary>
        /// Application.Current must be set and its styles must include a FluentTheme, otherwise
        /// this throws.
        /// </summary>
        public static async Task<Dictionary<string, SolidColorBrush>> GetSystemColorsAsync()
        {
            var colors = new Dictionary<string, SolidColorBrush>();

            // Access the application's resources
            var fluentTheme = Application.Current.Styles.OfType<FluentTheme>().FirstOrDefault();

            if (fluentTheme == null)
            {
                throw new InvalidOperationException("FluentTheme is not found in the application styles.");
            }

            // Visits each theme dictionary of the theme; a key found in more than one dictionary
            // keeps the brush from the last one visited, since later writes replace earlier ones.
            foreach (var provider in fluentTheme.Resources.ThemeDictionaries.Values)
            {
                if (provider is IResourceDictionary themeDictionary)
                {
                    // Enumerate all resources in the theme dictionary to find color resources
                    foreach (var resource in themeDictionary)
                    {
                        // Only string keys are looked up, each for the app's current actual theme
                        // variant.
                        if (resource.Key is string key && themeDictionary.TryGetResource(key, Application.Current.ActualThemeVariant, out var value))
                        {
                            // Plain Color values and other resources are left out; only
                            // SolidColorBrush entries are kept.
                            if (value is SolidColorBrush color)
                            {
                                colors[key] = color;
                            }
                        }
                    }
                }
            }
            return colors;
        }
        private void AddColor(string name, string resourceKey)
        {
            // Searches the application styles for the key; if nothing is found, no entry is added.
            if (Application.Current.Styles.TryGetResource(resourceKey, Application.Current.ActualThemeVariant, out var obj))
            {
                if (obj != null)
                {
                    // The found value must be a Color or the cast throws; the brush is built with
                    // opacity 1.
                    var brush = new SolidColorBrush((Color)obj, 1);
                    Colors.Add(new ColorInfo { Name = resourceKey, Color = brush });
                }
                else
                {
                    // A key that resolves to null still gets a row, shown with a transparent
                    // brush.
                    Colors.Add(new ColorInfo { Name = resourceKey, Color = Brushes.Transparent });
                }
            }
        }
        /// <summary>
        /// Async void, so callers cannot await it and the constructor cannot observe when it ends.
        /// </summary>
        private async void AddColors()
        {
            var brushes = await GetSystemColorsAsync();
            foreach (var pair in brushes)
            {
                // Entries arrive in the dictionary's enumeration order.
                Colors.Add(new ColorInfo { Name = pair.Key, Color = pair.Value });
            }
        }
    }

    /// <summary>
    /// One list row: a resource key and the brush found for it.
    /// </summary>
    public class ColorInfo
    {
        public string Name { get; set; }
        public IBrush Color { get; set; }
    }
}
