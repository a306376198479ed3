/*
 * Holds state for the split-by-folder screen: the checked PST files, the one currently selected
 * (the first by default), the output folder, a demo flag and the folder tree to choose from.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SyviZo.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SyviZo.ViewModels
{
    public partial class SplitByFolderViewModel : ViewModelBase
    {
        [ObservableProperty]
        public PstFile selectedFileName;
        [ObservableProperty]
        public bool demo;

        public string DestinationPath { get; set; }
        public ObservableCollection<PstFile> Files { get; set; }
        /// <summary>
        /// Rebuilt on every read, with the directory part removed from each FileName.
        /// </summary>
        public List<string> FileNames => Files.Select(f => Path.GetFileName(f.FileName)).ToList();
        public ObservableCollection<TreeNode> Folders { get; set; } = new ObservableCollection<TreeNode>();
        /// <summary>
        /// Keeps the caller's collection itself rather than a copy, so changes to checkedFiles show
        /// up in Files.
        /// </summary>
        public SplitByFolderViewModel(ObservableCollection<PstFile> checkedFiles, string destinationPath, bool demo)
        {
            Files = checkedFiles;
            DestinationPath = destinationPath;
            // Files must not be null; when it has no files, SelectedFileName stays null.
            if (Files.Count > 0)
            {
                SelectedFileName = Files.FirstOrDefault();
            }
            // Sets the field directly, so no change notification is raised for Demo here.
            this.demo = demo;            
        }
    }
}
