/*
 * Headless tests of the date split dialog. Open writes a mailbox whose messages sit just inside
 * and just outside March 2024 and opens the dialog from the main view; AddRow adds a filter row
 * from a start date and an end date. The tests check output to separate files, output to a single
 * file, and the checks made on rows.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using SyviZo.ViewModels;
using SyviZo.Views;
using Xunit;
using static SyviZo.Tests.Pst;

namespace SyviZo.Tests;

public class SplitByDateTests
{
    private static (Window Host, SplitByDateWindow Window, SplitByDateViewModel ViewModel, string Dir) Open(bool demo = false)
    {
        var dir = Dir();
        var path = Write(dir, "box.pst", root =>
        {
            // At the edges, 29 Feb 23:59 and 1 Apr 00:00 fall outside March, while 1 Mar 00:00 and
            // 31 Mar 23:30 fall inside, so a March row must keep exactly first day and last day.
            var inbox = root.Folder("Inbox", Mail("before", date: "2024-02-29T23:59:00"), Mail("first day", date: "2024-03-01T00:00:00"), Mail("may", date: "2024-05-10"));
            inbox.Folder("Work", Mail("last day", date: "2024-03-31T23:30:00"), Mail("after", date: "2024-04-01T00:00:00"));
        });
        var (host, _) = UI.Main(dir, demo, path);
        UI.Next(host, "rbtnSplitByDate");
        var window = UI.Dialog<SplitByDateWindow>(host);
        return (host, window, (SplitByDateViewModel)window.DataContext!, dir);
    }

    private static void AddRow(SplitByDateWindow window, SplitByDateViewModel viewModel, int startMonth, int endMonth, int endDay)
    {
        // The start is at noon and the end at 08:00, yet the messages at 00:00 on the first day
        // and 23:30 on the last day are kept, so the split counts whole days, not exact times.
        viewModel.StartDate = new DateTimeOffset(2024, startMonth, 1, 12, 0, 0, TimeSpan.Zero);
        viewModel.EndDate = new DateTimeOffset(2024, endMonth, endDay, 8, 0, 0, TimeSpan.Zero);
        UI.Click(window, "Add Filter");
    }

    [AvaloniaFact]
    public void SeparateFiles_HoldTheMessagesDeliveredInEachRange_FoldersKept()
    {
        var (host, window, viewModel, dir) = Open();
        AddRow(window, viewModel, 3, 3, 31);
        UI.Find<CheckBox>(window).IsChecked = true;
        UI.Click(window, "Split PST");

        Assert.Equal(UI.Success, UI.Message(window));
        var output = Path.Combine(dir, "NordeLix", "box (Separate Files)", "box (01-Mar-2024 to 31-Mar-2024).pst");
        // The output file is named after the row's dates in dd-MMM-yyyy form, and each message
        // keeps its folder path.
        Assert.Equal(["Inbox: first day", "Inbox/Work: last day"], Read(output));
        Assert.Contains("[ Export Completed! ]", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "NordeLix"), "*.log").Single()));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void Rows_NeedBothDates_SplitNeedsARow_SingleFileTakesEveryRow()
    {
        var (host, window, viewModel, dir) = Open();
        UI.Click(window, "Split PST");
        Assert.Equal("Please click on add button to add data.", UI.Message(window));

        viewModel.EndDate = null;
        UI.Click(window, "Add Filter");
        // A row needs both dates, so Add Filter with no end date adds nothing.
        Assert.Empty(viewModel.DataGridItems);

        AddRow(window, viewModel, 3, 3, 31);
        AddRow(window, viewModel, 5, 5, 31);
        Assert.Contains("01-Mar-2024", UI.Texts(window));
        UI.Click(window, "Split PST");

        Assert.Equal(UI.Success, UI.Message(window));
        var output = Directory.GetFiles(Path.Combine(dir, "NordeLix", "box (Single File)")).Single();
        Assert.Equal("box (01-Mar-2024 to 31-Mar-2024).pst", Path.GetFileName(output));
        // In a single file both rows go together, so the March messages and may from the May row
        // share one file, named after the first row.
        Assert.Equal(["Inbox: first day, may", "Inbox/Work: last day"], Read(output));
        UI.CloseAll(host);
    }
}
