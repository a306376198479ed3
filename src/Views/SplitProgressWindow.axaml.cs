/*
 * Splits PST files into new PST files under a NordeLix folder in the destination path, by size, by
 * sender or recipient address, by ticked folders, or by delivery date. When the window opens,
 * StartSplit creates a cancellation source and a log file, then calls the one split method the
 * view model selects. That method works on thread-pool tasks and, except for the size split, walks
 * the source folder tree recursively. Progress and status text flow back through the shared view
 * model, mostly via the UI dispatcher. Every step appends a line to the shared log, and Abort or a
 * confirmed Close cancels the shared token.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using SyviZo.Helpers;
using static SyviZo.Helpers.Enums;
using SyviZo.Models;
using SyviZo.ViewModels;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System.Linq;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Avalonia.Threading;

namespace SyviZo.Views
{

    public partial class SplitProgressWindow : Window
    {
        /// <summary>
        /// Built once per run by StartSplit. Every later step opens it in append mode, writes one
        /// line and closes it again, so the file is not held open between entries.
        /// </summary>
        private string LogFilePath;
        /// <summary>
        /// Created in StartSplit and cancelled by AbortBtn_Click and CloseButton_Click. Its token
        /// is passed to whichever split method runs.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Set to Ok after a normal finish and to Error after a cancel. After any other failure it
        /// keeps whatever value it had before.
        /// </summary>
        public DialogResult Result { get; set; }
        /// <summary>
        /// Set only in the general failure path of StartSplit, to the message of the exception that
        /// ended the run.
        /// </summary>
        public string? Error { get; set; }

        public SplitProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the split as soon as the window is shown. When DataContext is not a
        /// SplitProgressViewModel, nothing runs and the window is not closed by this code.
        /// </summary>
        private async void Window_Opened(object? sender, EventArgs e)
        {
            if (DataContext is SplitProgressViewModel viewModel)
            {
                await StartSplit(viewModel);
            }
        }

        /// <summary>
        /// Runs one split for the option chosen in the view model and always closes the window
        /// afterwards. Result is Ok only when the split returns normally; a user abort sets
        /// IsCancelled and Result to Error. Any other exception leaves Result unset and its message
        /// in Error, which the callers show; it is logged once the log file exists.
        /// </summary>
        public async Task StartSplit(SplitProgressViewModel viewModel)
        {
            try
            {
                // Replaces any source from an earlier call, so each run gets its own token.
                cts = new CancellationTokenSource();
                // The NordeLix folder must exist before the log file is opened below, because
                // StreamWriter does not create missing directories.
                Directory.CreateDirectory(viewModel.DestinationPath + "/NordeLix");
                // The long time string has its colons and slashes stripped so it can be used in a
                // file name. For example, a time shown as 14:05:09 gives "logs (140509 ).log".
                // Runs whose time strings match share one file and append to it.
                LogFilePath = $"{viewModel.DestinationPath}/NordeLix/logs ({DateTime.Now.ToLongTimeString().Replace(":", "").Replace("/", "")} ).log";
                using (var writer = new StreamWriter(LogFilePath, true))
                {
                    writer.WriteLine(DateTime.Now.ToString() + ":: [ Starting Export... ]");
                }
                // Both flags are reset before dispatch, so bindings show the running state for
                // this run only.
                viewModel.IsRunning = true;
                viewModel.IsCancelled = false;
                // Any value other than the three named cases goes to SplitByDate.
                switch (viewModel.SplitOption)
                {
                    case SplitOption.BySize:
                        await SplitBySize(cts.Token); break;
                    case SplitOption.ByEmail:
                        await SplitByEmailId(cts.Token); break;
                    case SplitOption.ByFolder:
                        await SplitByFolder(cts.Token); break;
                    default:
                        await SplitByDate(cts.Token); break;
                }

                using (var writer = new StreamWriter(LogFilePath, true))
                {
                    writer.WriteLine($"{DateTime.Now.ToString()}:: [ Export Completed! ]");
                }
                // Reached only when the chosen split method returned without throwing. Per-file
                // errors inside those methods are logged and swallowed, so Ok does not mean every
                // file succeeded.
                Result = DialogResult.Ok;
            }
            catch (OperationCanceledException)
            {
                // The log file exists here because the split methods, which are the only places
                // that check the token, run after the log was created.
                using (var writer = new StreamWriter(LogFilePath, true))
                {
                    writer.WriteLine($"{DateTime.Now.ToString()}:: [ Cancelled By User! ]");
                }
                viewModel.IsCancelled = true; Result = DialogResult.Error;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                // An exception from creating the folder or the log itself arrives before the file
                // exists. In that case the message is kept only in Error.
                if (File.Exists(LogFilePath))
                {
                    using (var writer = new StreamWriter(LogFilePath, true))
                    {
                        writer.WriteLine($"{DateTime.Now.ToString()}::  Error : {ex.Message}");
                    }
                }
            }
            // Runs on the normal, the cancelled and the failed path, so the window closes whether
            // or not the split finished.
            viewModel.IsRunning = false;
            this.Close();
        }

        /// <summary>
        /// For each row of the date grid, copies the messages of its source PST whose delivery day
        /// lies between the row's start and end date into a new or reused PST. Rows whose file name
        /// is not found in PstFiles are skipped. The work runs on the thread pool. A failure on one
        /// row is logged and the loop moves to the next row, while a cancel is rethrown to
        /// StartSplit.
        /// </summary>
        public async Task SplitByDate(CancellationToken cancellationToken)
        {
            if (DataContext is SplitProgressViewModel viewModel)
            {
                // Cleared here as well as in StartSplit, so a direct call also starts uncancelled.
                viewModel.IsCancelled = false;
                await Task.Run(async () =>
                {
                    foreach (var item in viewModel.SplitByDateArgs.DataGridFiles)
                    {
                        try
                        {
                            // Checked once per row before any file is opened. The message loops
                            // check again for each message.
                            if (cancellationToken.IsCancellationRequested)
                                cancellationToken.ThrowIfCancellationRequested();
                            viewModel.ExportCompleted = $"Processing file:" + item.FileName;
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine($"{DateTime.Now.ToString()}:: [ Starting Export For:" + Path.GetFileNameWithoutExtension(item.FileName) + " ]");
                            }
                            // Only the file name links a grid row to a PstFiles entry, and the
                            // first entry with an equal name wins.
                            var filePath = viewModel.PstFiles.FirstOrDefault(x => x.FileName == item.FileName)?.FilePath;

                            if (string.IsNullOrEmpty(filePath)) continue;

                            // Date part of the output name: both dates in dd-MMM-yyyy form inside
                            // parentheses, appended after the source name below.
                            var fileName = $"({item.StartDate:dd-MMM-yyyy} to {item.EndDate:dd-MMM-yyyy}).pst";

                            var nordeLixFolder = Path.Combine(viewModel.DestinationPath, "NordeLix");
                            Directory.CreateDirectory(nordeLixFolder);

                            var folderDestination = Path.Combine(nordeLixFolder, Path.GetFileNameWithoutExtension(item.FileName));

                            // The suffix keeps the outputs of the two modes in different folders.
                            // For example, source Archive.pst goes to NordeLix/Archive (Separate
                            // Files) or to NordeLix/Archive (Single File).
                            folderDestination += viewModel.SplitByDateArgs.IsSeparateFile
                                ? " (Separate Files)" : " (Single File)";

                            Directory.CreateDirectory(folderDestination);

                            var newPstFilePath = Path.Combine(folderDestination, Path.GetFileNameWithoutExtension(item.FileName) + " " + fileName);

                            // Opened read-only with FileShare.Read, so other readers may hold the
                            // source open at the same time.
                            using var srcStream = new FileStream(
                                path: filePath,
                                mode: FileMode.Open,
                                share: FileShare.Read,
                                access: FileAccess.Read
                            );



                            using var srcPST = PersonalStorage.FromStream(srcStream);

                            // Separate mode writes one PST per row. FileMode.Create overwrites a
                            // file of the same name and dates left by an earlier run.
                            if (viewModel.SplitByDateArgs.IsSeparateFile)
                            {
                                using var dstStream = new FileStream(newPstFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                using var dstPST = PersonalStorage.Create(dstStream, FileFormatVersion.Unicode);

                                // Each top-level folder of the source is copied recursively, so
                                // the destination mirrors the source tree with filtered contents.
                                foreach (var child in srcPST.RootFolder.EnumerateFolders())
                                {
                                    await AddFilteredMessagesFromFolder(child, dstPST.RootFolder, item.StartDate, item.EndDate, viewModel, cancellationToken);
                                }
                            }
                            else
                            {

                                // Single mode looks for any PST in the folder whose name starts
                                // with the source name and a space. The first row of a source
                                // creates that file; later rows for the same source append their
                                // ranges into it, so it keeps its first name. A matching file left
                                // by an earlier run is reused as well.
                                var pstResult = Directory.GetFiles(folderDestination, "*.pst").FirstOrDefault(f => Path.GetFileName(f).StartsWith(Path.GetFileNameWithoutExtension(item.FileName) + " "));
                                if (string.IsNullOrEmpty(pstResult))
                                {
                                    using var newDstStream = new FileStream(newPstFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                    using var dstPST = PersonalStorage.Create(newDstStream, FileFormatVersion.Unicode);
                                    foreach (var child in srcPST.RootFolder.EnumerateFolders())
                                    {
                                        await AddFilteredMessagesFromFolder(child, dstPST.RootFolder, item.StartDate, item.EndDate, viewModel, cancellationToken);
                                    }
                                    // Skips the append branch below, because this row's messages
                                    // are already in the new file.
                                    continue;
                                }

                                // FileShare.None keeps other handles off the file while messages
                                // are appended.
                                using var dstStream = new FileStream(pstResult, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                                using var pstToWrite = PersonalStorage.FromStream(dstStream);

                                foreach (var child in srcPST.RootFolder.EnumerateFolders())
                                {
                                    await AddFilteredMessagesFromFolder(child, pstToWrite.RootFolder, item.StartDate, item.EndDate, viewModel, cancellationToken);
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Rethrows only when this token is cancelled, so a user abort leaves
                            // the row loop instead of being logged as a row error. Any other
                            // OperationCanceledException is dropped and the next row starts.
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        catch (Exception ex)
                        {
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine(DateTime.Now.ToString() + $"::  File : {item.FilePath}, Error : {ex.Message}");
                            }
                            continue;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Copies the messages of srcFolder whose delivery day falls within the range into a
        /// same-named folder under dstFolder. It then recurses into the subfolders, so the whole
        /// branch is mirrored. Progress is reset per folder, so the bar shows the current folder
        /// only. In Demo mode at most 20 matching messages are copied per folder.
        /// </summary>
        private async Task AddFilteredMessagesFromFolder(FolderInfo srcFolder, FolderInfo dstFolder, DateTime startDate, DateTime endDate, SplitProgressViewModel viewModel, CancellationToken token)
        {
            // count is the number of matched messages copied and failed the number of messages
            // whose handling threw. Both end up in the folder's summary line.
            var count = 0;
            var failed = 0;

            // Reuses a destination folder with the same display name. This lets Single File mode
            // merge several rows into one tree without duplicate folders.
            var folderInfo = dstFolder.EnumerateFolders().FirstOrDefault(f => f.DisplayName == srcFolder.DisplayName) ??
                dstFolder.AddSubFolder(srcFolder.DisplayName, srcFolder.ContainerClass);

            var totalMessages = srcFolder.ContentCount;

            using (var writer = new StreamWriter(LogFilePath, true))
            {
                writer.WriteLine(DateTime.Now.ToString() + $":: [ Exporting Folder: {srcFolder.DisplayName} ]");
            }

            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                viewModel.ProgressValue = 0;
                // Demo caps the maximum at 20. For example, a folder with 57 items shows 20 and
                // one with 8 items shows 8.
                viewModel.ProgressMaximum = viewModel.Demo
                    ? (totalMessages > 20 ? 20 : totalMessages) : totalMessages;
            });

            await Task.Run(() =>
            {
                // Messages are read one by one on a thread-pool thread, while the UI is updated
                // through the dispatcher.
                foreach (var message in srcFolder.EnumerateMapiMessages())
                {
                    try
                    {
                        if (token.IsCancellationRequested)
                            token.ThrowIfCancellationRequested();
                        // This return leaves only the message loop inside the task, so subfolders
                        // are still processed and the summary is still written. Because count
                        // counts matches, the limit is 20 copied messages, not 20 examined ones.
                        if (viewModel.Demo && count >= 20) return;

                        // Queued without waiting, so the label may lag behind the loop.
                        Dispatcher.UIThread.InvokeAsync(() => viewModel.CurrentFolderName = $"{srcFolder.DisplayName}/{message.Subject}");

                        // Compares the day part of the delivery time. With midnight bounds, both
                        // end days are included: a message delivered late on the end date still
                        // matches.
                        if (message.DeliveryTime.Date >= startDate && message.DeliveryTime.Date <= endDate)
                        {
                            folderInfo.AddMessage(message);
                            count++;
                        }
                        // Invoke blocks this thread until the UI has applied the increment. It
                        // runs for every examined message, matched or not.
                        Dispatcher.UIThread.Invoke(() => viewModel.ProgressValue++);
                    }
                    catch (OperationCanceledException)
                    {
                        // Same rule as in SplitByDate: only a cancel of this token propagates.
                        // Other cancellation exceptions skip just this message.
                        token.ThrowIfCancellationRequested();
                    }
                    catch (Exception ex)
                    {
                        failed++;
                        using (var writer = new StreamWriter(LogFilePath, true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + $"::  Folder : {srcFolder.DisplayName}, Message Subject: {message.Subject}, Message Index : {count.ToString()}, Error : {ex.Message}");
                        }
                    }

                }
            });

            // Recursion comes after this folder's own messages, so a parent's summary line is
            // logged after those of all its subfolders.
            if (srcFolder.HasSubFolders)
            {
                foreach (var f in srcFolder.EnumerateFolders())
                {
                    await AddFilteredMessagesFromFolder(f, folderInfo, startDate, endDate, viewModel, token);
                }
            }

            using (var writer = new StreamWriter(LogFilePath, true))
            {
                writer.WriteLine(DateTime.Now.ToString() + $"::  Folder : {srcFolder.DisplayName}, Items: Exported Successfuly = {count.ToString()}, Failed = {failed.ToString()}");
            }
        }

        /// <summary>
        /// For each ticked row of the address grid, creates a PST named after the row's source and
        /// address. It copies into that PST the messages, from the whole source tree, sent from or
        /// addressed to that address. Rows are processed in turn on the thread pool, and a failure
        /// on one row is logged before the next row starts.
        /// </summary>
        public async Task SplitByEmailId(CancellationToken cancellationToken)
        {
            if (DataContext is SplitProgressViewModel viewModel)
            {
                await Task.Run(async () =>
                {
                    // Used only to return early when nothing is ticked; the loop below filters the
                    // rows again.
                    var selectedEmails = viewModel.SplitByEmailArgs.DataGridItems
                        .Where(row => row.IsChecked)
                        .Select(row => row.EmailAddress).ToList();

                    if (!selectedEmails.Any()) { return; }

                    foreach (var item in viewModel.SplitByEmailArgs.DataGridItems.Where(row => row.IsChecked))
                    {

                        try
                        {
                            // Throws directly without testing IsCancellationRequested first; the
                            // outcome matches the other loops.
                            cancellationToken.ThrowIfCancellationRequested();

                            viewModel.ExportCompleted = $"Processing file:" + item.FileName;
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine($"{DateTime.Now.ToString()}:: [ Starting Export For:" + Path.GetFileNameWithoutExtension(item.FileName) + " ]");
                            }


                            var mailAddressToSearch = item.EmailAddress;
                            // A row whose file name is not in PstFiles leaves filePath null. The
                            // FileStream below then throws, and the generic catch logs that row
                            // and continues.
                            var filePath = viewModel.PstFiles.FirstOrDefault(x => x.FileName == item.FileName)?.FilePath;

                            var nordeLixFolder = Path.Combine(viewModel.DestinationPath, "NordeLix");
                            Directory.CreateDirectory(nordeLixFolder);

                            var folderDestination = Path.Combine(nordeLixFolder, $"{Path.GetFileNameWithoutExtension(item.FileName)}(SplitByEmailId)");
                            Directory.CreateDirectory(folderDestination);

                            // Each PST is named after its address, so every ticked address gets a
                            // file of its own. ToPathSegment turns characters that are not valid
                            // in file names into '_', so a name such as "a/b" cannot point outside
                            // folderDestination. FileMode.Create overwrites the file of an earlier
                            // run.
                            var newPstFilePath = Path.Combine(folderDestination, $"{Path.GetFileNameWithoutExtension(item.FileName)}_{ToPathSegment(mailAddressToSearch)}.pst");

                            using var srcStream = new FileStream(
                                path: filePath,
                                mode: FileMode.Open,
                                share: FileShare.Read,
                                access: FileAccess.Read
                            );

                            using var srcPST = PersonalStorage.FromStream(srcStream);
                            using var dstStream = new FileStream(newPstFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            using var dstPST = PersonalStorage.Create(dstStream, FileFormatVersion.Unicode);

                            // The search helper takes a list, but each row passes exactly one
                            // address.
                            var emailsToSearch = new List<string> { mailAddressToSearch };

                            foreach (var child in srcPST.RootFolder.EnumerateFolders())
                            {
                                await AddFilteredMessagesByEmailId(child, dstPST.RootFolder, emailsToSearch, srcPST, viewModel, cancellationToken);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        catch (Exception ex)
                        {
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine(DateTime.Now.ToString() + $"::  File : {item.FilePath}, Error : {ex.Message}");
                            }
                            continue;
                        }

                    }
                });
            }
        }

        /// <summary>
        /// Recursive counterpart of AddFilteredMessagesFromFolder that filters on addresses instead
        /// of dates. A message matches when its sender or one of the semicolon-separated DisplayTo
        /// addresses equals an address.
        /// </summary>
        private async Task AddFilteredMessagesByEmailId(FolderInfo srcFolder, FolderInfo dstFolder, List<string> emailAddress, PersonalStorage srcPST, SplitProgressViewModel viewModel, CancellationToken token)
        {
            var count = 0;
            var failed = 0;

            // Same reuse-or-create rule as the date variant: a destination folder with an equal
            // display name is shared instead of duplicated.
            var folderInfo = dstFolder.EnumerateFolders().FirstOrDefault(f => f.DisplayName == srcFolder.DisplayName) ??
            dstFolder.AddSubFolder(srcFolder.DisplayName, srcFolder.ContainerClass);

            var totalMessages = srcFolder.ContentCount;

            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                viewModel.ProgressMaximum = viewModel.Demo
                    ? (totalMessages > 20 ? 20 : totalMessages) : totalMessages;
                viewModel.ProgressValue = 0;
            });

            using (var writer = new StreamWriter(LogFilePath, true))
            {
                writer.WriteLine(DateTime.Now.ToString() + $":: [ Exporting Folder: {srcFolder.DisplayName} ]");
            }

            await Task.Run(() =>
            {
                foreach (var message in srcFolder.EnumerateMapiMessages())
                {
                    {
                        try
                        {
                            if (token.IsCancellationRequested)
                                token.ThrowIfCancellationRequested();
                            // As in the date variant, this return ends only the message loop, so
                            // subfolders and the summary still follow.
                            if (viewModel.Demo && count >= 20) return;
                            Dispatcher.UIThread.InvokeAsync(() => viewModel.CurrentFolderName = $"{srcFolder.DisplayName}/{message.Subject}");
                            // The match is case-insensitive and exact after trimming. A DisplayTo
                            // entry padded with spaces or written in another case still matches,
                            // but an entry that wraps the address in other text does not.
                            if (emailAddress.Any(email =>
                                (message.SenderEmailAddress != null && message.SenderEmailAddress.Equals(email, StringComparison.OrdinalIgnoreCase)) ||
                                (message.DisplayTo != null && message.DisplayTo.Split(';').Any(to => to.Trim().Equals(email, StringComparison.OrdinalIgnoreCase))))
                                )
                            {
                                folderInfo.AddMessage(message);
                                count++;
                            }

                            // The increment is queued without waiting, unlike the blocking Invoke
                            // in the date variant.
                            Dispatcher.UIThread.InvokeAsync(() => viewModel.ProgressValue++);
                        }
                        catch (OperationCanceledException)
                        {
                            token.ThrowIfCancellationRequested();
                        }
                        catch (Exception ex)
                        {
                            failed++;
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine(DateTime.Now.ToString() + $"::  Folder : {srcFolder.DisplayName}, Message Subject: {message.Subject}, Message Index : {count.ToString()}, Error : {ex.Message}");
                            }
                        }

                    }
                }
            });

            if (srcFolder.HasSubFolders)
            {
                foreach (var f in srcFolder.EnumerateFolders())
                {
                    await AddFilteredMessagesByEmailId(f, folderInfo, emailAddress, srcPST, viewModel, token);
                }
            }

            using (var writer = new StreamWriter(LogFilePath, true))
            {
                writer.WriteLine(DateTime.Now.ToString() + $"::  Folder : {srcFolder.DisplayName}, Items: Exported Successfuly = {count.ToString()}, Failed = {failed.ToString()}");
            }
        }

        /// <summary>
        /// Splits every file in PstFiles, not only selected rows, into parts of at most the chosen
        /// size using the library's SplitInto. Each file's parts go into their own timestamped
        /// folder. Progress counts the parts reported, with the maximum estimated from the file
        /// length.
        /// </summary>
        public async Task SplitBySize(CancellationToken cancellationToken)
        {
            if (DataContext is SplitProgressViewModel viewModel)
            {
                await Task.Run(() =>
                {
                    foreach (var file in viewModel.PstFiles)
                    {
                        try
                        {
                            viewModel.ExportCompleted = $"Processing file:" + file.FileName;
                            // Checked only before each file. Once SplitInto runs, the token is not
                            // consulted again until the next file.
                            if (cancellationToken.IsCancellationRequested)
                                cancellationToken.ThrowIfCancellationRequested();
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine(DateTime.Now.ToString() + $"::  Splitting: {Path.GetFileName(file.FilePath)}");
                            }
                            // Recomputed for each file from the same arguments, so every file uses
                            // the same limit.
                            long maxSize = ConvertFileSizeToBytes(viewModel.SplitBySizeArgs.SplitSize, viewModel.SplitBySizeArgs.SplitUnit);

                            var filePath = viewModel.PstFiles.FirstOrDefault(x => x.FileName == file.FileName)?.FilePath;

                            var nordeLixFolder = Path.Combine(viewModel.DestinationPath, "NordeLix");
                            Directory.CreateDirectory(nordeLixFolder);

                            // The second-resolution timestamp in the folder name keeps a later run
                            // from writing into an earlier run's folder.
                            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");

                            var folderDestination = Path.Combine(nordeLixFolder, $"{Path.GetFileNameWithoutExtension(file.FilePath)}(SplitBySize)_{timestamp}");
                            Directory.CreateDirectory(folderDestination);

                            viewModel.CurrentFolderName = Path.GetFileName(filePath);
                            var fileInfo = new FileInfo(filePath);
                            // Estimated part count for the progress bar. For example, a 5 GB file
                            // with a 2 GB limit gives ceil(2.5) = 3.
                            var totalParts = (long)Math.Ceiling((double)fileInfo.Length / maxSize);

                            Dispatcher.UIThread.InvokeAsync(() =>
                            {
                                viewModel.ProgressMaximum = totalParts;
                                viewModel.ProgressValue = 0;
                            });

                            using (var storage = PersonalStorage.FromFile(filePath))
                            {
                                // Raised by the library for each processed storage. Each call
                                // bumps the bar, shows the count and logs the created file name.
                                storage.StorageProcessed += async (sender, args) =>
                                {
                                    await Dispatcher.UIThread.InvokeAsync(() =>
                                    {
                                        viewModel.ProgressValue++;
                                        viewModel.CurrentFolderName = $"Splitting File ({viewModel.ProgressValue}/{viewModel.ProgressMaximum})";
                                    });
                                    using (var writer = new StreamWriter(LogFilePath, true))
                                    {
                                        writer.WriteLine(DateTime.Now.ToString() + $":: Created {Path.GetFileName(args.FileName)}");
                                    }
                                };
                                // Blocks this thread-pool thread until the whole file is split;
                                // the handler above fires during this call.
                                storage.SplitInto(maxSize, folderDestination);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        catch (Exception ex)
                        {
                            using (var writer = new StreamWriter(LogFilePath, true))
                            {
                                writer.WriteLine(DateTime.Now.ToString() + $"::  File : {file.FilePath}, Error : {ex.Message}");
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Converts the size to bytes with binary multiples, reading the unit case-insensitively.
        /// For example, 2.5 with "MB" gives 2.5 × 1,048,576 = 2,621,440. Any unit other than gb or
        /// mb is treated as gigabytes, and the cast drops any fractional byte.
        /// </summary>
        private long ConvertFileSizeToBytes(double splitSize, string splitUnit)
        {
            return splitUnit.ToLower() switch
            {
                "gb" => (long)(splitSize * 1024 * 1024 * 1024),
                "mb" => (long)(splitSize * 1024 * 1024),
                _ => (long)(splitSize * 1024 * 1024 * 1024),
            };
        }

        /// <summary>
        /// Copies the folders ticked in the tree of the one selected PST, either each into its own
        /// PST or all into one PST that mirrors the tree. Folders[0] is used as the root, whose
        /// SubNodes are the top-level folders. A failure inside the try is logged once for the
        /// whole file and skips the folders not yet copied.
        /// </summary>
        public async Task SplitByFolder(CancellationToken cancellationToken)
        {
            if (DataContext is SplitProgressViewModel viewModel)
            {
                // The selected file may be null or gone. Opening the stream below would then throw
                // outside the try, so the error leaves this method and StartSplit reports it.
                var pstFilePath = viewModel.SplitByFolderArgs.SelectedFileName?.FilePath;

                var nordeLixFolder = Path.Combine(viewModel.DestinationPath, "NordeLix");
                Directory.CreateDirectory(nordeLixFolder);

                var splitFolderPath = Path.Combine(nordeLixFolder, $"{Path.GetFileNameWithoutExtension(pstFilePath)}_SplitByFolder");
                Directory.CreateDirectory(splitFolderPath);
                // The source is opened before the try block, so a failure to open it is not logged
                // here but by StartSplit.
                using var srcStream = new FileStream(pstFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                using var srcPST = PersonalStorage.FromStream(srcStream);

                try
                {
                    viewModel.ExportCompleted = $"Processing: {Path.GetFileName(pstFilePath)}";

                    // In separate mode, each checked branch is written by ExportFolderIntoPST into
                    // files under splitFolderPath.
                    if (viewModel.SplitByFolderArgs.IsSeparatePst)
                    {
                        foreach (var child in viewModel.SplitByFolderArgs.Folders[0].SubNodes)
                        {
                            if (cancellationToken.IsCancellationRequested)
                                cancellationToken.ThrowIfCancellationRequested();

                            // IsNodeChecked is also true for an unticked folder with a ticked
                            // descendant, so the walk reaches nested selections.
                            if (IsNodeChecked(child))
                            {
                                await ExportFolderIntoPST(child, srcPST, splitFolderPath, viewModel, cancellationToken);
                            }
                        }
                    }
                    else
                    {
                        // Single mode writes one file named after the source with
                        // "_splited_by_folder" appended. FileMode.Create replaces a file of that
                        // name from an earlier run.
                        var pstFileName = Path.Combine(splitFolderPath, $"{Path.GetFileNameWithoutExtension(pstFilePath)}_splited_by_folder.pst");
                        using var dstStream = new FileStream(pstFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        using var dstPST = PersonalStorage.Create(dstStream, FileFormatVersion.Unicode);

                        foreach (var child in viewModel.SplitByFolderArgs.Folders[0].SubNodes)
                        {
                            if (cancellationToken.IsCancellationRequested)
                                cancellationToken.ThrowIfCancellationRequested();

                            if (IsNodeChecked(child))
                            {
                                await AddSelectedFolders(child, dstPST.RootFolder, srcPST, viewModel, cancellationToken);
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Lets a cancel of this token reach StartSplit instead of being logged as a
                    // file error.
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (Exception ex)
                {
                    using (var writer = new StreamWriter(LogFilePath, true))
                    {
                        writer.WriteLine(DateTime.Now.ToString() + $"::  File : {pstFilePath}, Error : {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Writes each ticked folder of the branch into its own PST named after the folder. Files
        /// for ticked subfolders go into a directory named after the parent folder, so with Inbox
        /// and Inbox/Work ticked the result is parentFolder/Inbox.pst and
        /// parentFolder/Inbox/Work.pst. An unticked folder with ticked descendants gets no PST of
        /// its own but still gets its directory.
        /// </summary>
        public async Task ExportFolderIntoPST(TreeNode node, PersonalStorage srcPST, string parentFolder, SplitProgressViewModel viewModel, CancellationToken token)
        {
            int failed = 0;
            if (IsNodeChecked(node))
            {
                await Task.Run(async () =>
                {
                    // The tree node's EntryId locates the same folder in the opened source.
                    var srcFolder = srcPST.GetFolderById(node.EntryId);
                    // The display name made usable as a file name. For example, a folder named a/b
                    // becomes a_b.pst.
                    var folderName = ToPathSegment(srcFolder.DisplayName);

                    // Only a ticked node copies messages, and it copies all of them, with no date
                    // or address filter.
                    if (node.IsChecked)
                    {
                        using (var writer = new StreamWriter(LogFilePath, true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + "::  Adding: " + srcFolder.DisplayName);
                        }

                        var filePath = Path.Combine(parentFolder, folderName + ".pst");

                        using var dstStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        using var dstPST = PersonalStorage.Create(dstStream, FileFormatVersion.Unicode);

                        var dstFolder = dstPST.RootFolder.EnumerateFolders().FirstOrDefault(f => f.DisplayName == srcFolder.DisplayName)
                             ?? dstPST.RootFolder.AddSubFolder(srcFolder.DisplayName, srcFolder.ContainerClass);

                        await Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            viewModel.ProgressValue = 0;
                        });

                        var count = 0;
                        foreach (var message in srcFolder.EnumerateMapiMessages())
                        {
                            try
                            {
                                if (token.IsCancellationRequested)
                                    token.ThrowIfCancellationRequested();

                                // Demo stops after 20 copied messages per folder; break skips the
                                // rest of this folder's items.
                                if (viewModel.Demo && count >= 20) break;

                                // The maximum is set again for every message, always to the same
                                // value for this folder.
                                await Dispatcher.UIThread.InvokeAsync(() =>
                                {
                                    viewModel.ProgressMaximum = viewModel.Demo
                                        ? (srcFolder.ContentCount > 20 ? 20 : srcFolder.ContentCount)
                                        : srcFolder.ContentCount;
                                    viewModel.CurrentFolderName = $"{srcFolder.DisplayName}/{message.Subject}";
                                });

                                dstFolder.AddMessage(message);
                                count++;
                                await Dispatcher.UIThread.InvokeAsync(() => viewModel.ProgressValue++);
                            }
                            catch (OperationCanceledException)
                            {
                                token.ThrowIfCancellationRequested();
                            }
                            catch (Exception ex)
                            {
                                failed++;
                                using (var writer = new StreamWriter(LogFilePath, true))
                                {
                                    writer.WriteLine(DateTime.Now.ToString() + "::  Message: " + ex.Message);
                                }
                            }
                        }

                        using (var writer = new StreamWriter(LogFilePath, true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + $"::  Folder : {srcFolder.DisplayName}, Items: Exported Successfuly = {count.ToString()}, Failed = {failed.ToString()}");
                        }
                    }

                    foreach (var child in node.SubNodes)
                    {
                        if (IsNodeChecked(child))
                        {
                            // Children go one directory deeper, into a directory named after this
                            // folder.
                            var dstFolder = Path.Combine(parentFolder, folderName);
                            Directory.CreateDirectory(dstFolder);

                            await ExportFolderIntoPST(child, srcPST, dstFolder, viewModel, token);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Mirrors the checked branch into one destination PST. Every node on the path to a ticked
        /// folder gets a same-named folder, but only ticked nodes receive messages. Each recursive
        /// call checks its child through IsNodeChecked on entry.
        /// </summary>
        public async Task AddSelectedFolders(TreeNode node, FolderInfo dstFolder, PersonalStorage srcPST, SplitProgressViewModel viewModel, CancellationToken token)
        {
            int failed = 0;
            if (IsNodeChecked(node))
            {
                await Task.Run(async () =>
                {
                    var srcFolder = srcPST.GetFolderById(node.EntryId);

                    // Created before the IsChecked test, so an unticked ancestor of a ticked
                    // folder still appears, empty, to hold its children.
                    var folderInfo = dstFolder.EnumerateFolders().FirstOrDefault(f => f.DisplayName == srcFolder.DisplayName) ?? dstFolder.AddSubFolder(srcFolder.DisplayName, srcFolder.ContainerClass);
                    if (node.IsChecked)
                    {
                        using (var writer = new StreamWriter(LogFilePath, true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + "::  Adding: " + srcFolder.DisplayName);
                        }
                        await Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            viewModel.ProgressValue = 0;
                        });
                        var count = 0;
                        foreach (var message in srcFolder.EnumerateMapiMessages())
                        {
                            {
                                try
                                {
                                    if (token.IsCancellationRequested)
                                        token.ThrowIfCancellationRequested();

                                    await Dispatcher.UIThread.InvokeAsync(() =>
                                    {
                                        viewModel.ProgressMaximum = viewModel.Demo
                                            ? (srcFolder.ContentCount > 20 ? 20 : srcFolder.ContentCount)
                                            : srcFolder.ContentCount;
                                        viewModel.CurrentFolderName = $"{srcFolder.DisplayName}/{message.Subject}";
                                    });

                                    // Here the Demo limit is tested after the UI update, so the
                                    // label shows the 21st message before the loop stops.
                                    if (viewModel.Demo && count >= 20) break;
                                    folderInfo.AddMessage(message);
                                    count++;
                                    await Dispatcher.UIThread.InvokeAsync(() => viewModel.ProgressValue++);
                                }
                                catch (OperationCanceledException)
                                {
                                    token.ThrowIfCancellationRequested();
                                }
                                catch (Exception ex)
                                {
                                    failed++;
                                    using (var writer = new StreamWriter(LogFilePath, true))
                                    {
                                        writer.WriteLine(DateTime.Now.ToString() + "::  Message: " + ex.Message);
                                    }
                                    continue;
                                }
                            }
                        }
                        using (var writer = new StreamWriter(LogFilePath, true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + $"::  Folder : {srcFolder.DisplayName}, Items: Exported Successfuly = {count.ToString()}, Failed = {failed.ToString()}");
                        }
                    }

                    foreach (var child in node.SubNodes)
                    {
                        // There is no IsNodeChecked test here, because the called method returns
                        // at once for unchecked branches.
                        await AddSelectedFolders(child, folderInfo, srcPST, viewModel, token);
                    }
                });
            }
        }

        /// <summary>
        /// True when the node or any descendant is ticked, searched depth-first. For example, an
        /// unticked Inbox whose grandchild is ticked returns true. A leaf is checked only by its
        /// own flag.
        /// </summary>
        public bool IsNodeChecked(TreeNode treeNode) =>
            treeNode.IsChecked || treeNode.SubNodes.Any(IsNodeChecked);

        /// <summary>
        /// Replaces each character the platform forbids in file names with '_'. A whole name of "."
        /// or ".." becomes "_" or "__", so the result never names the current or parent directory.
        /// Null gives an empty string.
        /// </summary>
        private static string ToPathSegment(string? name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var segment = new string((name ?? string.Empty).Select(c => Array.IndexOf(invalid, c) >= 0 ? '_' : c).ToArray());
            return segment == "." || segment == ".." ? segment.Replace('.', '_') : segment;
        }
        /// <summary>
        /// Signals the shared token. The running split stops at its next check, and StartSplit then
        /// closes the window.
        /// </summary>
        private void AbortBtn_Click(object? sender, RoutedEventArgs e)
        {
            cts.Cancel();
        }

        /// <summary>
        /// Lets the user drag the window by pressing on this border.
        /// </summary>
        private void Border_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
        }

        /// <summary>
        /// Asks for confirmation first. On Ok only the token is cancelled; the window closes when
        /// StartSplit finishes its cancel path, not here.
        /// </summary>
        private async void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var result = await MessageBox.ShowAsync((Window)this.VisualRoot, "Are you sure you want to close the process?", "Message", true, "Yes");
            if (result == MessageBox.MessageBoxResult.Ok)
                cts.Cancel();
        }
    }
}
