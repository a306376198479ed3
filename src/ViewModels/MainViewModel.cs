/*
 * Manages the main window's list of PST files. Files come from a multi-select file picker or from
 * the .pst files at the top level of a chosen folder, and both routes go through
 * AddFileToDataGrid. That method skips empty or already-listed paths and records each file's name,
 * size text and last-write time. The list can lose its checked rows, be cleared, or be
 * bulk-checked through SelectAll. A folder dialog sets the destination path, and three commands
 * open web pages through the shell.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SyviZo.Models;
using SyviZo.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SyviZo.ViewModels
{
    public partial class MainViewModel : ViewModelBase
    {
        [ObservableProperty]
        private string pstPath;

        [ObservableProperty]
        private string destinationPath;

        [ObservableProperty]
        private string selectedUnit;

        /// <summary>
        /// Starts true, and nothing in this class changes it.
        /// </summary>
        [ObservableProperty]
        private bool demo = true;

        [ObservableProperty]
        private bool selectAll;

        public ObservableCollection<string> SplitUnit { get; set; }

        public ObservableCollection<PstFile> PstFiles { get; set; } = new();

        public MainViewModel()
        {
            SplitUnit = new ObservableCollection<string> { "MB", "GB" };
            // SplitUnit always holds "MB" and "GB" here, so the unit starts as "MB".
            SelectedUnit = SplitUnit.FirstOrDefault();
        }

        [RelayCommand]
        public async void OpenFile()
        {
            // The pickers need the desktop main window's storage provider; outside a classic
            // desktop lifetime, or before a main window exists, this yields null and the command
            // does nothing.
            var window = (App.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            if (window == null) return;

            var storageProvider = window.StorageProvider;
            var result = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Open PST File",
                AllowMultiple = true,
                FileTypeFilter = new List<FilePickerFileType>
            {
                new FilePickerFileType("PST Files") { Patterns = new[] { "*.pst" } }
            }
            });

            // Cancelling the picker gives an empty list, so nothing changes.
            if (result.Count >= 1)
            {
                foreach (var file in result)
                {
                    var path = file.Path;
                    // PstPath is overwritten on each pass, so after a multi-selection it holds the
                    // last file's local path, while every selected file is offered to the grid.
                    PstPath = path.LocalPath;
                    AddFileToDataGrid(PstPath);
                }
            }
        }

        [RelayCommand]
        public async void BrowseFolder()
        {
            var window = (App.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            if (window == null)
                return;

            var storageProvider = window.StorageProvider;
            var result = await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
            {
                Title = "Select Folder Containing PST Files",
                AllowMultiple = false
            });

            // AllowMultiple is false, so only the first folder is used.
            if (result != null && result.Any())
            {
                string folderPath = result.First().Path.LocalPath;
                LoadPstFilesFromFolder(folderPath);
            }
        }

        private void LoadPstFilesFromFolder(string folderPath)
        {
            // Subfolders are not searched; files already in the list are skipped by
            // AddFileToDataGrid.
            foreach (var filePath in Directory.EnumerateFiles(folderPath, "*.pst", SearchOption.TopDirectoryOnly))
            {
                AddFileToDataGrid(filePath);
            }
        }

        public void AddFileToDataGrid(string pstPath)
        {
            // Duplicates are found by exact, case-sensitive comparison of path strings, so paths
            // that differ only in letter case count as different entries.
            if (!string.IsNullOrEmpty(pstPath) && !PstFiles.Any(p => p.FilePath == pstPath))
            {
                // Size and date are read once, when the row is added, and are not refreshed later.
                PstFiles.Add(new PstFile
                {
                    FilePath = pstPath,
                    FileName = Path.GetFileName(pstPath),
                    Size = GetFileSize(pstPath),
                    LastModifiedDate = GetLastModifiedDate(pstPath)
                });
            }
        }

        [RelayCommand]
        public void DeleteCheckedFiles()
        {
            // The checked rows are copied to a list first, because removing items from PstFiles
            // while enumerating it directly would throw.
            foreach (var item in PstFiles.Where(p => p.IsChecked).ToList())
            {
                PstFiles.Remove(item);
            }
        }

        [RelayCommand]
        public void ClearDataGridFiles()
        {
            PstFiles.Clear();
        }

        public string GetFileSize(string pstPath)
        {
            var fileInfo = new FileInfo(pstPath);
            long fileLen = fileInfo.Length;

            // Thresholds are 1024^3, 1024^2 and 1024 bytes, and integer division truncates:
            // 1,610,612,736 bytes (1.5 GiB) gives "1 GB", and 1,048,575 bytes gives "1023 KB".
            if (fileLen >= 1073741824)
            {
                return $"{(fileLen / 1073741824)} GB";
            }
            else if (fileLen >= 1048576)
            {
                return $"{(fileLen / 1048576)} MB";
            }
            else if (fileLen >= 1024)
            {
                return $"{(fileLen / 1024)} KB";
            }
            else
            {
                // Anything under 1024 bytes, including an empty file, is shown in bytes, for
                // example "0 Bytes".
                return $"{fileLen} Bytes";
            }
        }

        public DateTime GetLastModifiedDate(string path)
        {
            var fileInfo = new FileInfo(path);
            // LastWriteTime is expressed in local time.
            return fileInfo.LastWriteTime;
        }

        [RelayCommand]
        public async void DestinationPathFolder()
        {
            // The dialog is owned by the desktop main window, as the file pickers are; a window that
            // was never shown cannot own it.
            var window = (App.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            if (window == null) return;
            var dialog = new OpenFolderDialog();
            var result = await dialog.ShowAsync(window);
            // A cancelled dialog returns null or empty, which leaves the previous destination
            // unchanged.
            if (!string.IsNullOrEmpty(result))
            {
                DestinationPath = result;
            }
        }

        [RelayCommand]
        public async void SoftwareGuideCommand()
        {
            string url = "https://www.nordelix.example/pst-split-tool/how-it-works.php";
            // Launch errors, such as having no registered browser, are caught and discarded, so
            // the command then has no visible effect.
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception) { }
        }

        [RelayCommand]
        public async void FeedBackCommand()
        {
            string url = "https://www.nordelix.example/feedback.php";
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception) { }
        }

        [RelayCommand]
        public async void BuyNowCommand()
        {
            string url = "https://www.nordelix.example/pst-split-tool/purchase.php";
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The generated SelectAll setter calls this only when the value changes; it sets IsChecked
        /// on the rows present at that moment, and rows added afterwards are left alone.
        /// </summary>
        partial void OnSelectAllChanged(bool value)
        {
            foreach (var item in PstFiles)
            {
                item.IsChecked = value;
            }
        }
    }
}
