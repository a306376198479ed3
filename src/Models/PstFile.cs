/*
 * Describes one loaded PST file with its path, size text, modified date, its addresses and folder
 * tree, and a check state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SyviZo.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace SyviZo.Models
{
    public partial class PstFile : ViewModelBase
    {
        public string FileName { get; set; }
        public string FilePath { get; internal set; }
        public string Size { get; internal set; }
        public DateTime LastModifiedDate { get; internal set; }
        public ObservableCollection<Email> Emails { get; set; } = new ObservableCollection<Email>();
        public ObservableCollection<TreeNode> Nodes { get; set; } = new ObservableCollection<TreeNode>();
        /// <summary>
        /// The toolkit generates an IsChecked property from this field, and that property raises
        /// PropertyChanged when the value changes.
        /// </summary>
        [ObservableProperty]
        public bool isChecked;
    }
}
