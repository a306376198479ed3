/*
 * Code-behind for a window that shows the folders of a chosen PST file as a checkable tree and
 * starts a split-by-folder job. When a file is picked, the PST is opened through Aspose and its
 * folders are walked recursively into TreeNode objects stored in the view model's Folders list.
 * The split button reads that same tree to check that something is ticked, passes it to a
 * SplitProgressViewModel, shows an optional demo notice, then runs the progress dialog and reports
 * its result.
 */
using Avalonia;
using System;
using System.IO;
using System.Linq;
using SyviZo.Models;
using Avalonia.Controls;
using Avalonia.Threading;
using Aspose.Email.Storage.Pst;
using Avalonia.Interactivity;
using SyviZo.Helpers;
using static SyviZo.Helpers.Enums;
using SyviZo.ViewModels;
using Aspose.Email;
using System.Diagnostics;

namespace SyviZo.Views;

public partial class SplitByFolderWindow : Window
{
    public SplitByFolderWindow()
    {
        InitializeComponent();
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.DataContext is SplitByFolderViewModel viewModel)
        {
            // Clearing first leaves exactly one root node after the add below, which is what the
            // split handler reads as Folders[0].
            viewModel.Folders.Clear();
            // The using block disposes the PST once the tree is built, since the nodes keep only
            // names, counts and entry ID strings.
            using (PersonalStorage PST = PersonalStorage.FromFile(viewModel.SelectedFileName.FilePath))
            {
                // The root stands for the file itself, so it gets a content count of 0 and an
                // empty ID.
                TreeNode node = new TreeNode(Path.GetFileName(viewModel.SelectedFileName.FilePath), 0, "", false);
                foreach (FolderInfo folder in PST.RootFolder.EnumerateFolders())
                {
                    node.SubNodes.Add(AddSubFolders(folder));
                }
                viewModel.Folders.Add(node);
            }
        }
    }

    /// <summary>
    /// Depth-first recursion that copies each folder's display name, content count and entry ID,
    /// stopping at folders with no subfolders.
    /// </summary>
    public static TreeNode AddSubFolders(FolderInfo folder)
    {
        TreeNode node = new TreeNode(folder.DisplayName, folder.ContentCount, folder.EntryIdString, false);
        foreach (FolderInfo subfolder in folder.EnumerateFolders())
        {
            node.SubNodes.Add(AddSubFolders(subfolder));
        }

        return node;
    }

    private async void SplitPstBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is SplitByFolderViewModel viewModel)
        {
            // Folders[0] is the single root node built on file selection; with no file chosen yet
            // the list is empty and nothing can be ticked.
            if (viewModel.Folders.Count == 0 || !IsNodeChecked(viewModel.Folders[0]))
            {
                await MessageBox.ShowAsync(this.VisualRoot as Window, "Please select at least one folder to split.", "Message", false, "OK");
                return;
            }
            else
            {
                PstFile selectedFile = viewModel.SelectedFileName;
                bool isSeparatePst = rbtnCreateSeparatePst.IsChecked.Value;
                var vm = new SplitProgressViewModel(viewModel.Files, viewModel.DestinationPath, SplitOption.ByFolder ,viewModel.Demo);
                // The live Folders tree is passed on, so the progress view model sees the user's
                // check marks.
                vm.SplitByFolderArgs = new SplitByFolderArgs
                {
                    SelectedFileName = selectedFile,
                    IsSeparatePst = isSeparatePst,
                    Folders = viewModel.Folders
                };

                // In demo mode, closing the notice without Ok aborts before any progress window
                // opens.
                if (viewModel.Demo == true)
                {
                    NotificationWindow window = new NotificationWindow(App.License);
                    await window.ShowDialog(this.VisualRoot as Window);
                    if (window.Result == DialogResult.Ok)
                    {
                        viewModel.Demo = true;
                    }
                    else
                    {
                        return;
                    }
                }

                SplitProgressWindow win = new()
                {
                    DataContext = vm
                };
                await win.ShowDialog(this);

                // An Error result is shown as a user cancellation, and any other non-Ok result
                // shows win.Error.
                if (win.Result == DialogResult.Ok)
                {
                    await MessageBox.ShowAsync(this.VisualRoot as Window, "Your data has been exported successfully at the specified location inside the folder named 'NordeLix'.", "Success", false, "OK");
                }
                else if (win.Result == DialogResult.Error)
                {
                    await MessageBox.ShowAsync(this.VisualRoot as Window, "Process cancelled by user.", "Message", false, "OK");
                }
                else
                {
                    await MessageBox.ShowAsync(this.VisualRoot as Window, win.Error, "Error", false, "OK");
                }
            }

        }
    }

    /// <summary>
    /// A node counts as checked if it or any descendant is ticked, so an unticked root with one
    /// ticked grandchild returns true.
    /// </summary>
    public bool IsNodeChecked(TreeNode treeNode)
    {
        return treeNode.IsChecked || treeNode.SubNodes.Any(IsNodeChecked);
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Pressing on the border lets the user drag the window.
    /// </summary>
    private void Border_PointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }
}
