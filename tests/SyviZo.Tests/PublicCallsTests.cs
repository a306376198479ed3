/*
 * Headless tests of public helpers. The system colour list must hold one of the theme's brush
 * names, and ResourceHelper must open an asset of the app but find no licence resource. The main
 * window view model's drop handler must take a dropped file's path and ignore a dropped folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using SyviZo.Helpers;
using SyviZo.ViewModels;
using Xunit;

namespace SyviZo.Tests;

public class PublicCallsTests
{
    [AvaloniaFact]
    public void SystemColorList_ListsTheThemesBrushes()
    {
        var viewModel = new SystemColorListViewModel();
        UI.Pump();
        Assert.Contains(viewModel.Colors, c => c.Name == "SystemControlForegroundBaseHighBrush");
    }

    [AvaloniaFact]
    public void ResourceHelper_OpensTheAppsAssets_AndFindsNoLicenceResource()
    {
        using var icon = ResourceHelper.GetAssetStream("avares://SyviZo/Assets/nordelix.ico");
        Assert.True(icon.Length > 0);
        Assert.Null(ResourceHelper.GetResourceStream("Assets/Aspose.Email.NET.lic"));
    }

    [AvaloniaFact]
    public void DragDrop_TakesAnExistingDroppedFile_IgnoresAFolder()
    {
        var dir = Pst.Dir();
        var path = Path.Combine(dir, "my box.pst");
        // The file only has to exist. Because of the space in its name, a match shows the path
        // comes back as a plain local path, not an escaped URI.
        File.WriteAllText(path, "{}");
        var viewModel = new MainWindowViewModel();
        var window = new Avalonia.Controls.Window();
        DragEventArgs Drop(string dropped)
        {
            var data = new DataTransfer();
            // Folders and files need different lookups, so the dropped item's type matches what is
            // on disk.
            IStorageItem item = Directory.Exists(dropped)
                ? window.StorageProvider.TryGetFolderFromPathAsync(dropped).Result!
                : window.StorageProvider.TryGetFileFromPathAsync(dropped).Result!;
            data.Add(DataTransferItem.CreateFile(item));
            return new DragEventArgs(DragDrop.DropEvent, data, window, default, KeyModifiers.None);
        }

        viewModel.DragDrop(null, Drop(path));
        Assert.Equal(path, viewModel.SelectedFolder);
        viewModel.DragDrop(null, Drop(dir));
        // Dropping the folder leaves SelectedFolder at the file path taken from the first drop.
        Assert.Equal(path, viewModel.SelectedFolder);
    }
}
