using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using SyviZo.ViewModels;
using SyviZo.Views;
using Xunit;
using static SyviZo.Tests.Pst;

namespace SyviZo.Tests;

public class SplitByFolderTests
{
    private static (Window Host, SplitByFolderWindow Window, SplitByFolderViewModel ViewModel, string Dir) Open()
    {
        var dir = Dir();
        var path = Write(dir, "box.pst", root =>
        {
            // Work is nested under Inbox, so it shows only as Inbox's child, not beside Sent.
            root.Folder("Inbox", Mail("i1"), Mail("i2")).Folder("Work", Mail("w"));
            root.Folder("Sent", Mail("s"));
        });
        var (host, _) = UI.Main(dir, false, path);
        UI.Next(host, "rbtnSplitByFolder");
        var window = UI.Dialog<SplitByFolderWindow>(host);
        return (host, window, (SplitByFolderViewModel)window.DataContext!, dir);
    }

    /// <summary>
    /// The output directory is box_SplitByFolder, unlike box(SplitByEmailId) for the split by
    /// email.
    /// </summary>
    private static string Output(string dir, string name) => Path.Combine(dir, "NordeLix", "box_SplitByFolder", name);

    [AvaloniaFact]
    public void TheFilesTree_ShowsCounts_TicksSubfolders_RefusesNothingTicked_ReportsAMissingSource()
    {
        var (host, window, viewModel, dir) = Open();
        var root = viewModel.Folders.Single();
        Assert.Equal("box.pst", root.Name);
        Assert.Equal(["Inbox (2)", "Sent (1)"], root.SubNodes.Select(n => n.Text));
        Assert.Contains("Work (1)", UI.Texts(window));

        UI.Click(window, "Split PST");
        Assert.Equal("Please select at least one folder to split.", UI.Message(window));

        // Ticking a folder ticks its subfolders but not its siblings.
        root.SubNodes[0].IsChecked = true;
        Assert.True(root.SubNodes[0].SubNodes[0].IsChecked);
        Assert.False(root.SubNodes[1].IsChecked);

        // The source is deleted after the tree is built, so the split must report the missing file
        // by name.
        File.Delete(Path.Combine(dir, "box.pst"));
        UI.Click(window, "Split PST");
        Assert.Contains("box.pst", UI.Message(window));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void SinglePst_HoldsTheTickedFoldersInTheirPlaces()
    {
        var (host, window, viewModel, dir) = Open();
        var root = viewModel.Folders.Single();
        root.SubNodes[0].SubNodes[0].IsChecked = true;
        root.SubNodes[1].IsChecked = true;
        UI.Click(window, "Split PST");

        Assert.Equal(UI.Success, UI.Message(window));
        // Inbox is kept, empty, as the parent of the ticked Work.
        Assert.Equal(["Inbox: ", "Inbox/Work: w", "Sent: s"], Read(Output(dir, "box_splited_by_folder.pst")));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void SeparatePsts_OneAFolder_ASubfoldersInItsParentsDirectory()
    {
        var (host, window, viewModel, dir) = Open();
        viewModel.Folders.Single().SubNodes[0].IsChecked = true;
        window.FindControl<RadioButton>("rbtnCreateSeparatePst")!.IsChecked = true;
        UI.Click(window, "Split PST");

        Assert.Equal(UI.Success, UI.Message(window));
        Assert.Equal(["Inbox: i1, i2"], Read(Output(dir, "Inbox.pst")));
        // In separate mode, a subfolder's PST goes into a directory named after its parent.
        Assert.Equal(["Work: w"], Read(Output(dir, Path.Combine("Inbox", "Work.pst"))));
        Assert.False(File.Exists(Output(dir, "Sent.pst")));
        UI.CloseAll(host);
    }
}
