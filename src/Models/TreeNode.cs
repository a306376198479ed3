/*
 * Represents a folder in a PST tree with its item count, entry id and child folders; checking a
 * node checks or unchecks its whole subtree.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace SyviZo.Models
{
    public partial class TreeNode : ObservableObject
    {
        public string Name { get; set; }
        public int Count { get; set; }
        [ObservableProperty]
        public bool isChecked;
        public string Text => $"{Name} ({Count})";
        public string FileName { get; set; }
        public string EntryId { get; set; }
        public ObservableCollection<TreeNode> SubNodes { get; set; } = new ObservableCollection<TreeNode>();
        /// <summary>
        /// Each child's setter runs this handler again, so the change cascades down every level;
        /// the generated setter calls it only when the value actually changes.
        /// </summary>
        partial void OnIsCheckedChanged(bool value)
        {
            foreach (var node in SubNodes)
            {
                node.IsChecked = value;
            }
        }
        public TreeNode(string displayName, int contentCount, string entryId, bool isChecked = false)
        {
            Name = displayName;
            Count = contentCount;
            // SubNodes is still empty here, so the initial state does not cascade.
            IsChecked = isChecked;
            EntryId = entryId;
        }
    }
}
