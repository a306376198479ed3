/*
 * Builds a list of the email addresses found in one selected PST file. LoadEmailAddress clears the
 * grid and finds the PstFile whose path ends in the selected name. It then runs
 * LoadEmailsIncrementally, which reads messages on a background thread and posts each new address
 * to DataGridItems on the UI thread. CancelCommand signals the shared CancellationTokenSource,
 * which the read loop checks before each message.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SyviZo.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyviZo.ViewModels;

public partial class SplitByEmailIdViewModel : ViewModelBase {

    /// <summary>
    /// Replaced on every load, so a cancel reaches only the most recent load.
    /// </summary>
    CancellationTokenSource cts;
    public string DestinationPath { get; set; }
    public ObservableCollection<PstFile> Files { get; set; }

    public ObservableCollection<Email> Emails { get; set; } = new ObservableCollection<Email>();
    /// <summary>
    /// Recomputed from Files on every read; it raises no change notification of its own.
    /// </summary>
    public List<string> FileNames => Files.Select(f => Path.GetFileName(f.FileName)).ToList();
    public ObservableCollection<DateSplitFilter> DataGridItems { get; set; } = new ObservableCollection<DateSplitFilter>();

    [ObservableProperty]
    private string? selectedFileName;

    [ObservableProperty]
    private bool isLoading;

    [ObservableProperty]
    private string searchText = string.Empty;

    [ObservableProperty]
    public bool demo;

    public SplitByEmailIdViewModel(ObservableCollection<PstFile> checkedFiles, string destinationPath, bool demo) {

        DestinationPath = destinationPath;
        Files = checkedFiles;
        Demo = demo;
        if (Files.Count > 0) {
            SelectedFileName = FileNames.FirstOrDefault();
        }
    }

    #region Commands

    [RelayCommand]
    public async Task LoadEmailAddress() {
        try {
            cts = new CancellationTokenSource();
            IsLoading = true;
            // The grid is cleared before the selection is checked, so an empty or unmatched
            // selection leaves it empty.
            DataGridItems.Clear();

            if (!string.IsNullOrEmpty(SelectedFileName)) {
                // Compares the name part of FilePath with SelectedFileName, case-sensitively.
                var selectedPstFile = Files.FirstOrDefault(f => Path.GetFileName(f.FilePath) == SelectedFileName);
                if (selectedPstFile != null) {
                    await LoadEmailsIncrementally(selectedPstFile);
                }
            }
        }
        catch (OperationCanceledException) {
        }
        finally {
            // Runs after success, cancellation or any other exception, so the loading flag is
            // reset in every case; exceptions other than cancellation still propagate.
            IsLoading = false;
        }
    }

    private async Task LoadEmailsIncrementally(PstFile selectedFile) {
        // processedEmails stops an address being shown twice across all messages. searchEmails
        // holds the trimmed, lowercased, semicolon-separated search terms, so " A@x ; b@y;" gives
        // {a@x, b@y}.
        var processedEmails = new HashSet<string>();
        var searchEmails = new HashSet<string>(
            (SearchText ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim().ToLower())
        );

        await Task.Run(async () => {
            // Messages are read only from the folders returned by the root's GetSubFolders; the
            // root folder's own messages are not enumerated.
            using var personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(selectedFile.FilePath);
            foreach (var folderInfo in personalStorage.RootFolder.GetSubFolders()) {
                foreach (var messageInfo in folderInfo.EnumerateMessages()) {
                    // Checked once per message before extraction, so a cancel takes effect at the
                    // next message and the exception reaches LoadEmailAddress's catch through the
                    // awaited task.
                    if (cts.Token.IsCancellationRequested) {
                        cts.Token.ThrowIfCancellationRequested();
                    }

                    var message = personalStorage.ExtractMessage(messageInfo);
                    var emailAddresses = new List<string>();

                    // Sender and recipient entries are lowercased so that they match the
                    // lowercased search set.
                    if (!string.IsNullOrEmpty(message.SenderEmailAddress))
                        emailAddresses.Add(message.SenderEmailAddress.ToLower());

                    if (!string.IsNullOrEmpty(message.DisplayTo)) {
                        var recipientAddresses = message.DisplayTo.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                    .Select(addr => addr.Trim().ToLower());
                        emailAddresses.AddRange(recipientAddresses);
                    }

                    foreach (var email in emailAddresses.Distinct()) {

                        // An address already shown is skipped; one that fails the filter is not
                        // recorded, so it is tested again for each message.
                        if (processedEmails.Contains(email)) continue;

                        // An empty search lets every address through; otherwise only an exact
                        // match with one search term passes.
                        if (string.IsNullOrEmpty(SearchText) || searchEmails.Contains(email)) {

                            processedEmails.Add(email);

                            // The grid is changed on the UI thread because this code runs inside
                            // Task.Run; Name is taken from the message where the address first
                            // passed.
                            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {
                                DataGridItems.Add(new DateSplitFilter {
                                    EmailAddress = email,
                                    IsChecked = false,
                                    FileName = selectedFile.FileName,
                                    Name = message.DisplayName
                                });
                            });

                            await Task.Delay(10); // Adjust for smoother UI updates
                        }
                    }
                }
            }
        });
    }

    [RelayCommand]
    public async void AddNewRow() {
    }

    [RelayCommand]
    public void RemoveRowCommand(DateSplitFilter dateSplitFilter) {
        // Ignores null and rows that are not in the grid.
        if (dateSplitFilter != null && DataGridItems.Contains(dateSplitFilter)) {
            DataGridItems.Remove(dateSplitFilter);
        }
    }

    [RelayCommand]
    public void CancelCommand() {
        // The null check covers a cancel before any load has created a source; IsLoading is
        // cleared at once instead of waiting for the load's finally block.
        cts?.Cancel();
        IsLoading = false;
    }
    #endregion


}
