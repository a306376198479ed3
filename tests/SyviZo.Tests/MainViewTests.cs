/*
 * Headless tests of the main view's file list and its split steps: adding, ticking and removing
 * files, the size text from GetFileSize, the checks Next makes before a split, and a size split.
 * The size split is refused in demo mode and, once licensed, writes parts under a size cap. Each
 * test writes its mailbox files with the Pst helpers into a fresh temporary folder.
 */
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Xunit;
using SyviZo.Views;
using static SyviZo.Tests.Pst;

namespace SyviZo.Tests;

public class MainViewTests
{
    [AvaloniaFact]
    public void PstList_ListsEachPathOnce_HeaderTicksAll_RemovesTickedOrAll()
    {
        var dir = Dir();
        var a = Write(dir, "a.pst", root => root.Folder("Inbox", Mail("x")));
        var b = Write(dir, "b.pst", root => root.Folder("Inbox"));
        var (host, viewModel) = UI.Main(dir, false);

        viewModel.AddFileToDataGrid(a);
        viewModel.AddFileToDataGrid(b);
        // Adding a a second time must not make a second row; the list keeps the first order, a
        // then b.
        viewModel.AddFileToDataGrid(a);
        UI.Pump();
        Assert.Equal([a, b], viewModel.PstFiles.Select(f => f.FilePath));
        var texts = UI.Texts(host).ToList();
        Assert.Contains(a, texts);
        // Each row shows the raw byte count with a Bytes suffix and the last write time in the
        // current culture's default format.
        Assert.Contains($"{new FileInfo(a).Length} Bytes", texts);
        Assert.Contains(File.GetLastWriteTime(a).ToString(), texts);

        var header = host.GetVisualDescendants().OfType<DataGridColumnHeader>().SelectMany(h => h.GetVisualDescendants().OfType<CheckBox>()).First();
        header.IsChecked = true;
        Assert.All(viewModel.PstFiles, f => Assert.True(f.IsChecked));

        // Row 1 is b. Once the header has ticked every row, unticking b leaves only a ticked, so
        // removing the ticked rows leaves just b.
        host.GetVisualDescendants().OfType<CheckBox>().First(c => c.DataContext == viewModel.PstFiles[1]).IsChecked = false;
        UI.Click(host, "Remove selected file");
        Assert.Equal([b], viewModel.PstFiles.Select(f => f.FilePath));
        UI.Click(host, "Remove all files");
        Assert.Empty(viewModel.PstFiles);
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void GetFileSize_ShowsWholeUnits()
    {
        var dir = Dir();
        string Size(long length)
        {
            var path = Path.Combine(dir, $"{length}.pst");
            using (var file = File.Create(path))
            {
                file.SetLength(length);
            }
            return new ViewModels.MainViewModel().GetFileSize(path);
        }
        Assert.Equal("1023 Bytes", Size(1023));
        // Sizes show in whole units: 2047 bytes is about 1.99 KB but shows as 1 KB, and 1.5 MB and
        // 1.5 GB show as 1, so the value is cut down, not rounded. 1023 bytes stays in Bytes
        // because it is under 1024.
        Assert.Equal("1 KB", Size(2047));
        Assert.Equal("1 MB", Size(3 * 512 * 1024));
        Assert.Equal("1 GB", Size(3L * 512 * 1024 * 1024));
    }

    [AvaloniaFact]
    public void Next_AsksForATickedFile_ThenForADestination()
    {
        var dir = Dir();
        var (host, viewModel) = UI.Main("", false, Write(dir, "a.pst", root => root.Folder("Inbox")));

        viewModel.PstFiles[0].IsChecked = false;
        // With the only file unticked, Next reports the missing file first; the destination check
        // comes only once a file is ticked.
        UI.Click(host, "Next");
        Assert.Equal("Please select at least one PST file.", UI.Message(host));

        viewModel.PstFiles[0].IsChecked = true;
        UI.Click(host, "Next");
        Assert.Equal("Please select a destination path.", UI.Message(host));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void SplitBySize_DemoAsksForPurchase_LicensedWritesPartsOfAtMostTheSize()
    {
        var dir = Dir();
        var text = new string('x', 100_000);
        // 25 messages with about 100 KB of subject text each make roughly 2.5 MB, so parts of at
        // most 1 MB, the cap asserted below, must number more than one.
        var path = Write(dir, "big.pst", root => root.Folder("Inbox", Enumerable.Range(0, 25).Select(i => Mail(text + i)).ToArray()));
        var (host, viewModel) = UI.Main(dir, true, path);
        Assert.Equal(["MB", "GB"], ((MainView)host.Content!).FindControl<ComboBox>("storageType")!.Items);

        UI.Next(host, "rbtnSplitBySize");
        Assert.Equal("Please purchase the suitable license to use this feature.", UI.Message(host));
        // The demo refusal comes before any output folder is made.
        Assert.False(Directory.Exists(Path.Combine(dir, "NordeLix")));

        viewModel.Demo = false;
        UI.Next(host, "rbtnSplitBySize");
        Assert.Equal(UI.Success, UI.Message(host));
        var parts = Directory.GetFiles(Directory.GetDirectories(Path.Combine(dir, "NordeLix"), "big(SplitBySize)_*").Single());
        Assert.True(parts.Length > 1);
        Assert.All(parts, part => Assert.True(new FileInfo(part).Length <= 1024 * 1024));
        // Each part holds one folder line. Splitting its subjects on commas and summing over all
        // parts counts every message once, 25 in all, so none is lost or repeated.
        Assert.Equal(25, parts.Sum(part => Read(part).Single().Split(", ").Length));
        UI.CloseAll(host);
    }
}
