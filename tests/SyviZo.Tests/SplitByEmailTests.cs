/*
 * Drives the split-by-email-address dialog headless against a two-folder PST, then reads back the
 * PST files it writes. Open builds the mailbox, hosts MainView with it ticked, picks the split
 * option and returns the dialog; Load presses the load button and waits for it; Subjects reads one
 * address's output. From the assertions, a message matches an address as sender or recipient,
 * ignoring case.
 */
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using SyviZo.ViewModels;
using SyviZo.Views;
using Xunit;
using static SyviZo.Tests.Pst;

namespace SyviZo.Tests;

public class SplitByEmailTests
{
    private static (Window Host, SplitByEmailIdWindow Window, SplitByEmailIdViewModel ViewModel, string Dir) Open()
    {
        var dir = Dir();
        var path = Write(dir, "box.pst", root =>
        {
            // Message b's recipient field holds two addresses, one of them capitalised differently
            // from bob's in message a.
            root.Folder("Inbox", Mail("a", "ann@example.com", "bob@example.com"), Mail("b", "carl@example.com", "Bob@example.com; dora@example.com"));
            root.Folder("Sent", Mail("c", "bob@example.com", "ann@example.com"), Mail("d", "carl@example.com", "ann@example.com"));
        });
        // Demo is off, the temporary folder is the destination, and the PST is listed and ticked.
        var (host, _) = UI.Main(dir, false, path);
        UI.Next(host, "rbtnSplitByEmailId");
        var window = UI.Dialog<SplitByEmailIdWindow>(host);
        return (host, window, (SplitByEmailIdViewModel)window.DataContext!, dir);
    }

    private static void Load(SplitByEmailIdWindow window, SplitByEmailIdViewModel viewModel)
    {
        UI.Click(window, "Load Email Address(s)");
        // Loading runs off the UI thread, so the dispatcher is run until IsLoading clears.
        UI.Until(() => !viewModel.IsLoading);
    }

    private static string[] Subjects(string dir, string address) =>
        Read(Path.Combine(dir, "NordeLix", "box(SplitByEmailId)", $"box_{address}.pst"));

    [AvaloniaFact]
    public void LoadEmailAddress_ListsEveryAddressOnce_OrOnlyTheTypedOnes()
    {
        var (host, window, viewModel, _) = Open();

        Load(window, viewModel);
        // The two spellings of bob collapse into one row, and loaded rows start unticked.
        Assert.Equal(["ann@example.com", "bob@example.com", "carl@example.com", "dora@example.com"], viewModel.DataGridItems.Select(r => r.EmailAddress));
        Assert.DoesNotContain(viewModel.DataGridItems, r => r.IsChecked);

        // With an address typed, loading lists only that address.
        viewModel.SearchText = "dora@example.com";
        Load(window, viewModel);
        Assert.Equal(["dora@example.com"], viewModel.DataGridItems.Select(r => r.EmailAddress));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void TickedListedAddress_SplitsIntoItsOwnPst()
    {
        var (host, window, viewModel, dir) = Open();
        Load(window, viewModel);

        var grid = UI.Find<DataGrid>(window);
        // Ticks the bob row through the CheckBox the grid shows for it, as a click would.
        grid.GetVisualDescendants().OfType<CheckBox>().First(c => c.DataContext == viewModel.DataGridItems[1]).IsChecked = true;
        UI.Click(window, "Split Pst");

        Assert.Equal(UI.Success, UI.Message(window));
        Assert.Equal(["Inbox: a, b", "Sent: c"], Subjects(dir, "bob@example.com"));
        // Only ticked addresses get a file, so exactly one file is written.
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "NordeLix", "box(SplitByEmailId)")));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void TypedAddresses_AreChecked_ThenEachTickedOneGetsItsPst()
    {
        var (host, window, viewModel, dir) = Open();
        UI.Click(window, "Split Pst");
        Assert.Equal("Please add email addresses to the list below.", UI.Message(window));
        UI.Click(window, "Add Email Address(s)");
        Assert.Equal("Please enter at least one email address.", UI.Message(window));

        // The valid part is still added as a ticked row, though the message reports the invalid
        // one.
        viewModel.SearchText = "ann@example.com; not-an-address";
        UI.Click(window, "Add Email Address(s)");
        Assert.Equal("Invalid email address.", UI.Message(window));
        var ann = viewModel.DataGridItems.Single();
        UI.Find<DataGrid>(window).GetVisualDescendants().OfType<CheckBox>().First(c => c.DataContext == ann).IsChecked = false;
        UI.Click(window, "Split Pst");
        Assert.Equal("Please select at least one email address.", UI.Message(window));

        UI.Find<DataGrid>(window).GetVisualDescendants().OfType<CheckBox>().First(c => c.DataContext == ann).IsChecked = true;
        // Typed in uppercase, this still matches carl's messages b and d.
        viewModel.SearchText = "CARL@example.com";
        UI.Click(window, "Add Email Address(s)");
        UI.Click(window, "Split Pst");

        Assert.Equal(UI.Success, UI.Message(window));
        Assert.Equal(["Inbox: a", "Sent: c, d"], Subjects(dir, "ann@example.com"));
        Assert.Equal(["Inbox: b", "Sent: d"], Subjects(dir, "CARL@example.com"));
        UI.CloseAll(host);
    }
}
