/*
 * Headless tests of the demo flow and of stopping a split: a demo folder split that the user
 * continues, the demo notice's refused activation and its dismissal, and aborting or confirming
 * the close of the progress window during a run. Box writes a mailbox with 25 messages in Inbox
 * and one message in its subfolder Inbox/Work.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using SyviZo.Helpers;
using SyviZo.Models;
using SyviZo.ViewModels;
using SyviZo.Views;
using Xunit;
using static SyviZo.Tests.Pst;

namespace SyviZo.Tests;

public class ProgressTests
{
    private static string Box(string dir) => Write(dir, "box.pst", root =>
        root.Folder("Inbox", Enumerable.Range(1, 25).Select(i => Mail($"m{i}")).ToArray()).Folder("Work", Mail("w")));

    [AvaloniaFact]
    public void Demo_ContinueDemoRunsTheSplit_CopyingAtMost20MessagesAFolder()
    {
        var dir = Dir();
        var (host, _) = UI.Main(dir, true, Box(dir));
        UI.Next(host, "rbtnSplitByFolder");
        var window = UI.Dialog<SplitByFolderWindow>(host);
        ((SplitByFolderViewModel)window.DataContext!).Folders.Single().SubNodes[0].IsChecked = true;
        UI.Click(window, "Split PST");
        UI.Click(UI.Dialog<NotificationWindow>(window), "Continue Demo");

        Assert.Equal(UI.Success, UI.Message(window));
        var lines = Read(Path.Combine(dir, "NordeLix", "box_SplitByFolder", "box_splited_by_folder.pst"));
        // Inbox holds 25 messages, but the demo copies only 20 of them, so its line lists 20
        // subjects; the single message in Work is copied as usual.
        Assert.Equal(20, lines[0].Split(", ").Length);
        Assert.Equal("Inbox/Work: w", lines[1]);
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void DemoNotice_ActivateNowIsRefused_ClosingItRunsNothing()
    {
        var dir = Dir();
        _ = new MainWindow(); // hands the licensing library to App.License, as at the start
        var (host, _) = UI.Main(dir, true, Box(dir));
        UI.Next(host, "rbtnSplitByDate");
        var window = UI.Dialog<SplitByDateWindow>(host);
        UI.Click(window, "Add Filter");
        UI.Click(window, "Split PST");
        var notice = UI.Dialog<NotificationWindow>(window);

        UI.Click(notice, "Activate Now");
        var activate = UI.Dialog<ActivateWindow>(notice);
        // Activation is refused, so the activate dialog's Result stays None, and after Cancel the
        // notice is still open.
        UI.Click(activate, "Activate");
        Assert.Equal(Enums.DialogResult.None, activate.Result);
        UI.Click(activate, "Cancel");
        Assert.True(notice.IsVisible);

        UI.Click(UI.Find<Button>(notice));
        // Closing the notice must start nothing: the date window owns no further window and no
        // output folder exists.
        Assert.False(notice.IsVisible);
        Assert.Empty(window.OwnedWindows);
        Assert.False(Directory.Exists(Path.Combine(dir, "NordeLix")));
        UI.CloseAll(host);
    }

    [AvaloniaFact]
    public void AbortOrConfirmedClose_StopsTheRun_WithResultErrorAndALogLine()
    {
        void Run(Action<SplitProgressWindow> stop)
        {
            var dir = Dir();
            var main = new MainViewModel();
            main.AddFileToDataGrid(Write(dir, "box.pst", root => root.Folder("Inbox", Enumerable.Range(1, 500).Select(i => Mail($"m{i}")).ToArray())));
            // The one row spans DateTime.MinValue to MaxValue, so all 500 messages fall in range
            // and the run has work left when the stop arrives.
            var viewModel = new SplitProgressViewModel(main.PstFiles, dir, SplitOption.ByDate, false)
            {
                SplitByDateArgs = new SplitByDateArgs
                {
                    DataGridFiles = new ObservableCollection<DateSplitFilter> { new() { FileName = "box.pst", StartDate = DateTime.MinValue, EndDate = DateTime.MaxValue } },
                    IsSeparateFile = true
                }
            };
            var progress = new SplitProgressWindow { DataContext = viewModel };
            progress.Show();
            stop(progress);
            UI.Until(() => !progress.IsVisible);

            // Both ways of stopping must end with Result Error, IsCancelled set, and the cancel
            // line written to the single log file in the output folder.
            Assert.Equal(Enums.DialogResult.Error, progress.Result);
            Assert.True(viewModel.IsCancelled);
            Assert.Contains("[ Cancelled By User! ]", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "NordeLix"), "*.log").Single()));
        }

        Run(progress => UI.Click(progress, "Abort"));
        Run(progress =>
        {
            UI.Click(UI.Find<Button>(progress), pump: false);
            // Closing the progress window first asks for confirmation in an owned message box;
            // only Yes then cancels the run.
            var confirm = progress.OwnedWindows.OfType<MessageBox>().Single();
            Assert.Contains("Are you sure you want to close the process?", UI.Texts(confirm));
            UI.Click(confirm, "Yes");
        });
    }
}
