// Stand-in for Aspose.Email's personal storage (PST). The real library needs a paid licence, and no
// package served here reads or writes Outlook's .pst format, so this stand-in keeps a mailbox as a
// plain UTF-8 JSON file that a person can write by hand: the root folder, each folder with its
// DisplayName, ContainerClass, Messages and sub-Folders (see the README for an example). It cannot
// read Outlook's own .pst files. Only the members the program calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class StorageProcessedEventArgs : EventArgs
    {
        public StorageProcessedEventArgs(string fileName) => FileName = fileName;

        public string FileName { get; }
    }

    public class PersonalStorage : IDisposable
    {
        private static readonly JsonSerializerOptions Options = new() { WriteIndented = true, PropertyNameCaseInsensitive = true };

        private readonly string path;
        private readonly Stream stream;
        internal bool Changed;

        public FolderInfo RootFolder { get; }

        /// <summary>
        /// Raised by SplitInto after each part is written.
        /// </summary>
        public event EventHandler<StorageProcessedEventArgs> StorageProcessed;

        private PersonalStorage(FolderInfo root, string path, Stream stream)
        {
            RootFolder = root ?? throw new InvalidDataException("The file holds no personal storage.");
            this.path = path;
            this.stream = stream;
            RootFolder.Attach(this, null, "0");
        }

        public static PersonalStorage FromFile(string path) =>
            new(JsonSerializer.Deserialize<FolderInfo>(File.ReadAllBytes(path), Options), path, null);

        /// <summary>
        /// Reads the storage from the stream; changes are written back into it on Dispose. The
        /// caller keeps the stream and closes it.
        /// </summary>
        public static PersonalStorage FromStream(Stream stream) =>
            new(JsonSerializer.Deserialize<FolderInfo>(stream, Options), null, stream);

        public static PersonalStorage Create(Stream stream, FileFormatVersion version) =>
            new(new FolderInfo(), null, stream) { Changed = true };

        /// <summary>
        /// Entry ids are the folder's place in the tree ("0" the root, "0.2" its third subfolder),
        /// so they are the same each time a file is opened.
        /// </summary>
        public FolderInfo GetFolderById(string entryId)
        {
            var folder = RootFolder;
            foreach (var index in entryId.Split('.').Skip(1))
            {
                folder = folder.Folders[int.Parse(index)];
            }
            return folder;
        }

        public MapiMessage ExtractMessage(MessageInfo messageInfo) => messageInfo.Message;

        /// <summary>
        /// Writes the messages into parts of at most chunkSize bytes each (one message a part at
        /// the least), named after this storage, in partFolder; each message keeps its folder path.
        /// </summary>
        public void SplitInto(long chunkSize, string partFolder)
        {
            var name = Path.GetFileNameWithoutExtension(path ?? (stream as FileStream)?.Name ?? "Storage");
            var number = 0;
            var part = new FolderInfo();
            byte[] fitting = null;
            foreach (var (folder, message) in Walk(RootFolder))
            {
                Place(part, folder).Messages.Add(message);
                var data = Serialize(part);
                if (fitting != null && data.Length > chunkSize)
                {
                    WritePart(fitting, Path.Combine(partFolder, $"{name}_{++number}.pst"));
                    part = new FolderInfo();
                    Place(part, folder).Messages.Add(message);
                    data = Serialize(part);
                }
                fitting = data;
            }
            if (fitting != null)
            {
                WritePart(fitting, Path.Combine(partFolder, $"{name}_{++number}.pst"));
            }
        }

        public void Dispose()
        {
            if (!Changed) return;
            var data = Serialize(RootFolder);
            if (stream == null)
            {
                File.WriteAllBytes(path, data);
            }
            else
            {
                stream.SetLength(0);
                stream.Write(data);
                stream.Flush();
            }
            Changed = false;
        }

        private static byte[] Serialize(FolderInfo root) => JsonSerializer.SerializeToUtf8Bytes(root, Options);

        private void WritePart(byte[] data, string fileName)
        {
            File.WriteAllBytes(fileName, data);
            StorageProcessed?.Invoke(this, new StorageProcessedEventArgs(fileName));
        }

        private static IEnumerable<(FolderInfo Folder, MapiMessage Message)> Walk(FolderInfo folder) =>
            folder.Messages.Select(m => (folder, m)).Concat(folder.Folders.SelectMany(Walk));

        /// <summary>
        /// The folder of the part tree that stands where source stands in this storage.
        /// </summary>
        private static FolderInfo Place(FolderInfo partRoot, FolderInfo source)
        {
            if (source.Parent == null) return partRoot;
            var parent = Place(partRoot, source.Parent);
            var folder = parent.Folders.FirstOrDefault(f => f.DisplayName == source.DisplayName);
            if (folder == null)
            {
                folder = new FolderInfo { DisplayName = source.DisplayName, ContainerClass = source.ContainerClass };
                parent.Folders.Add(folder);
            }
            return folder;
        }
    }
}
