/*
 * Test helpers for mailbox files. Dir makes a fresh temporary folder, and Write creates a storage
 * file and lets a callback fill its root before the file is closed. Folder and Mail build the
 * folder tree and the messages, and Read turns a file back into one line per folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;

namespace SyviZo.Tests;

/// <summary>
/// Writes and reads the stand-in's PST files in a temporary folder.
/// </summary>
public static class Pst
{
    public static string Dir() => Directory.CreateTempSubdirectory("syvizo").FullName;

    public static string Write(string dir, string name, Action<FolderInfo> fill)
    {
        var path = Path.Combine(dir, name);
        // The storage is disposed before the stream, because Dispose writes the tree into the
        // stream while it is still open; the nested usings dispose them in that order.
        using (var stream = File.Create(path))
        using (var pst = PersonalStorage.Create(stream, FileFormatVersion.Unicode))
        {
            fill(pst.RootFolder);
        }
        return path;
    }

    public static FolderInfo Folder(this FolderInfo parent, string name, params MapiMessage[] messages)
    {
        // Folder returns the new folder, so a chained call nests:
        // root.Folder("Inbox").Folder("Work") makes Inbox/Work.
        var folder = parent.AddSubFolder(name, "IPF.Note");
        foreach (var message in messages)
        {
            folder.AddMessage(message);
        }
        return folder;
    }

    public static MapiMessage Mail(string subject, string from = "ann@example.com", string to = "bob@example.com", string date = "2024-03-05") =>
        new() { Subject = subject, SenderEmailAddress = from, DisplayTo = to, DisplayName = from.Split('@')[0], DeliveryTime = DateTime.Parse(date) };

    /// <summary>
    /// Each folder's path with the subjects of its messages, e.g. "Inbox/Work: a, b".
    /// </summary>
    public static string[] Read(string path)
    {
        using var pst = PersonalStorage.FromFile(path);
        var lines = new List<string>();
        void Walk(FolderInfo folder, string prefix)
        {
            // The root itself gets no line. Folders are listed depth first, each one before its
            // subfolders.
            foreach (var sub in folder.EnumerateFolders())
            {
                lines.Add($"{prefix}{sub.DisplayName}: {string.Join(", ", sub.EnumerateMapiMessages().Select(m => m.Subject))}");
                Walk(sub, $"{prefix}{sub.DisplayName}/");
            }
        }
        Walk(pst.RootFolder, "");
        return lines.ToArray();
    }
}
