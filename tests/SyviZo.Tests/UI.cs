using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Threading;
using Avalonia.VisualTree;
using SyviZo.ViewModels;
using SyviZo.Views;

namespace SyviZo.Tests;

/// <summary>
/// Drives the program's windows headless: runs the dispatcher's queued work, finds controls and
/// clicks buttons by their text.
/// </summary>
public static class UI
{
    public const string Success = "Your data has been exported successfully at the specified location inside the folder named 'NordeLix'.";

    public static void Pump()
    {
        for (var i = 0; i < 5; i++)
        {
            Dispatcher.UIThread.RunJobs();
        }
    }

    /// <summary>
    /// Runs the dispatcher until the condition holds, for work that the program runs off the UI
    /// thread.
    /// </summary>
    public static void Until(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed > TimeSpan.FromSeconds(30)) throw new TimeoutException();
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(5);
        }
    }

    public static T Find<T>(Visual root) where T : Visual => root.GetVisualDescendants().OfType<T>().First();

    public static IEnumerable<string?> Texts(Visual root) => root.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text);

    /// <summary>
    /// Clicks the visible button that shows this text, or has it as its tooltip.
    /// </summary>
    public static void Click(Visual root, string text)
    {
        Click(root.GetVisualDescendants().OfType<Button>().First(b => b.IsEffectivelyVisible &&
            (ToolTip.GetTip(b) as string == text || b.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == text))));
    }

    /// <summary>
    /// Clicks the button; with pump false, work the click queues waits until the next Pump.
    /// </summary>
    public static void Click(Button button, bool pump = true)
    {
        // The automation peer clicks as a person does: the Click handlers, then the Command.
        ((IInvokeProvider)ControlAutomationPeer.CreatePeerForElement(button)).Invoke();
        if (pump)
        {
            Pump();
        }
    }

    /// <summary>
    /// The dialog that the window shows now.
    /// </summary>
    public static T Dialog<T>(Window owner) where T : Window
    {
        Until(() => owner.OwnedWindows.OfType<T>().Any());
        return owner.OwnedWindows.OfType<T>().Single();
    }

    /// <summary>
    /// Reads the message box that the window shows, and closes it with OK.
    /// </summary>
    public static string Message(Window owner)
    {
        var box = Dialog<MessageBox>(owner);
        var text = box.GetVisualDescendants().OfType<TextBlock>().ElementAt(1).Text!;
        Click(box, "OK");
        return text;
    }

    /// <summary>
    /// MainView in a window with its MainViewModel, as MainWindow hosts it, the files listed and
    /// ticked and the destination set.
    /// </summary>
    public static (Window Host, MainViewModel ViewModel) Main(string destination, bool demo, params string[] files)
    {
        var viewModel = new MainViewModel { Demo = demo, DestinationPath = destination };
        foreach (var file in files)
        {
            viewModel.AddFileToDataGrid(file);
        }
        foreach (var row in viewModel.PstFiles)
        {
            row.IsChecked = true;
        }
        var host = new Window { Content = new MainView(), DataContext = viewModel, Width = 970, Height = 700 };
        host.Show();
        Pump();
        return (host, viewModel);
    }

    /// <summary>
    /// Chooses the split option in MainView and presses Next.
    /// </summary>
    public static void Next(Window host, string option)
    {
        ((MainView)host.Content!).FindControl<RadioButton>(option)!.IsChecked = true;
        Click(host, "Next");
    }

    /// <summary>
    /// Closes the window and every window it owns, so that the program's handlers that wait on
    /// them finish.
    /// </summary>
    public static void CloseAll(Window window)
    {
        for (var i = 0; i < 10 && (window.IsVisible || window.OwnedWindows.Count > 0); i++)
        {
            foreach (var owned in window.OwnedWindows.ToList())
            {
                CloseAll(owned);
            }
            window.Close();
            Pump();
        }
    }
}
