/*
 * Collects date-range filter rows for the chosen PST files. The constructor seeds the file name
 * list, today's dates and the flags. The add command turns the current file selection and dates
 * into a DateSplitFilter row in DataGridItems, and the remove command deletes rows. Rows are only
 * gathered here; no splitting runs in this class.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SyviZo.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SyviZo.ViewModels;

public partial class SplitByDateViewModel: ViewModelBase {

    public string DestinationPath { get; set; }
    public ObservableCollection<PstFile> Files { get; set; }
    public ObservableCollection<DateSplitFilter> DataGridItems { get; set; } = new ObservableCollection<DateSplitFilter>();
    public ObservableCollection<string> FileNames { get; set; } = new ObservableCollection<string>();
    /// <summary>
    /// FileNames keeps only the name part of each file, so a FileName of C:\mail\a.pst becomes
    /// a.pst, while Files keeps the full objects in the same order.
    /// </summary>
    public SplitByDateViewModel(List<PstFile> checkedFiles, string destinationPath, bool demo) {
        FileNames = new ObservableCollection<string>(checkedFiles.Select(f => Path.GetFileName(f.FileName)));
        Files = new ObservableCollection<PstFile>(checkedFiles);
        StartDate = DateTime.Now;
        EndDate = DateTime.Now;
        DestinationPath = destinationPath;
        Demo = demo;
        CreateSeparateFolder = false;
        if (FileNames.Count > 0) {
            SelectedFileName = FileNames.FirstOrDefault();
        }
    }

    #region Properties

    [ObservableProperty]
    private DateTimeOffset? startDate;

    [ObservableProperty]
    private DateTimeOffset? endDate;

    [ObservableProperty]
    private bool createSeparateFolder;

    [ObservableProperty]
    public bool demo;

    [ObservableProperty]
    private string? selectedFileName;

    #endregion

    #region Commands

    [RelayCommand]
    public void AddDataCommand() {

        // Adding is skipped silently unless a file and both dates are set. Start is not checked
        // against end, and duplicate rows are allowed. Only the date part of each value is stored,
        // so any time of day is dropped.
        if (string.IsNullOrWhiteSpace(SelectedFileName) || StartDate == null || EndDate == null) {
            return;
        }  

        DataGridItems.Add(new DateSplitFilter {
            FileName = SelectedFileName,
            StartDate = StartDate.Value.Date,
            EndDate = EndDate.Value.Date,
        });
    }

    [RelayCommand]
    public void RemoveRowCommand(DateSplitFilter dateSplitFilter) {
        if (dateSplitFilter != null && DataGridItems.Contains(dateSplitFilter)) {
            DataGridItems.Remove(dateSplitFilter);
        }
    }

    #endregion
}
