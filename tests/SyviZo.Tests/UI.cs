using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace SyviZo.Tests;

/// <summary>
/// Drives the program's windows headless: runs the dispatcher's queued work, finds controls and
/// clicks buttons by their text.
/// </summary>
public static class UI
{
    public static void Pump()
    {
        for (var i = 0; i < 5; i++)
        {
            Dispatcher.UIThread.RunJobs();
        }
    }

    public static T Find<T>(Visual root) where T : Visual => root.GetVisualDescendants().OfType<T>().First();

    public static IEnumerable<string?> Texts(Visual root) => root.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text);

    public static void Click(Visual root, string text)
    {
        var button = root.GetVisualDescendants().OfType<Button>().First(b => b.IsEffectivelyVisible &&
            (b.Content as string == text || (b.Content as TextBlock)?.Text == text));
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Pump();
    }
}
