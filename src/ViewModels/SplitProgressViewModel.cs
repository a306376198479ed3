/*
 * Holds the observable state a split progress view binds to: current folder, completion text,
 * progress value and maximum, and running and cancelled flags. The constructor records the files,
 * destination, chosen split mode and demo flag. The four mode argument objects start null and are
 * set by callers.
 */
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using SyviZo.Helpers;
using SyviZo.Models;
using System.Collections.ObjectModel;

namespace SyviZo.ViewModels
{
    public partial class SplitProgressViewModel : ViewModelBase
    {
        [ObservableProperty]
        public string currentFolderName;
        [ObservableProperty]
        private string exportCompleted;
        [ObservableProperty]
        private long progressValue;
        [ObservableProperty]
        private long progressMaximum;
        [ObservableProperty]
        public bool demo;
        [ObservableProperty]
        private bool isRunning;
        [ObservableProperty]
        private bool isCancelled;
        public SplitByDateArgs SplitByDateArgs { get; set; }
        public SplitByEmailArgs SplitByEmailArgs { get; set; }
        public SplitBySizeArgs SplitBySizeArgs { get; set; }
        public SplitByFolderArgs SplitByFolderArgs { get; set; }
        public string DestinationPath { get; set; }
        /// <summary>
        /// True only when the chosen mode is BySize.
        /// </summary>
        private bool IsSplitBySize => SplitOption == SplitOption.BySize;
        public SplitOption SplitOption { get; set; }
        public ObservableCollection<PstFile> PstFiles { get; set; }

        public SplitProgressViewModel(ObservableCollection<PstFile> pstFiles,
            string destinationPath, SplitOption splitOption, bool demo)
        {
            PstFiles = pstFiles;
            DestinationPath = destinationPath;
            SplitOption = splitOption;
            // Goes through the generated property, unlike SplitByFolderViewModel, so
            // PropertyChanged is raised for Demo.
            Demo = demo;
        }
    }
}
