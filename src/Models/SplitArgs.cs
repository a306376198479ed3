/*
 * Carries the user's settings for each split mode, one class per mode; the date and email modes
 * share DateSplitFilter rows.
 */
using System;
using System.Collections.ObjectModel;

namespace SyviZo.Models
{
    public class SplitByDateArgs
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public ObservableCollection<DateSplitFilter> DataGridFiles { get; set; }
        public bool IsSeparateFile { get; set; }
    }

    public class SplitByEmailArgs
    {
        public ObservableCollection<DateSplitFilter> DataGridItems { get; set; }
    }

    public class SplitBySizeArgs
    {
        /// <summary>
        /// The unit defaults to "GB", so SplitSize alone reads as gigabytes unless the unit is
        /// changed.
        /// </summary>
        public string SplitUnit { get; set; } = "GB";
        public int SplitSize { get; set; }
    }

    public class SplitByFolderArgs
    {
        public PstFile SelectedFileName { get; set; }
        public bool IsSeparatePst { get; set; }
        public ObservableCollection<TreeNode> Folders { get; set; }
    }
}
