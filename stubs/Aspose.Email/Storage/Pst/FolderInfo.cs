// Stand-in for Aspose.Email's PST folder: one folder of the JSON personal storage that
// PersonalStorage reads and writes. Only the members the program calls are here.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public class FolderInfo
    {
        private PersonalStorage storage;

        public string DisplayName { get; set; }
        public string ContainerClass { get; set; }

        [JsonInclude]
        internal List<MapiMessage> Messages { get; set; } = new();

        [JsonInclude]
        internal List<FolderInfo> Folders { get; set; } = new();

        [JsonIgnore]
        internal FolderInfo Parent { get; private set; }

        [JsonIgnore]
        public string EntryIdString { get; private set; }

        [JsonIgnore]
        public int ContentCount => Messages.Count;

        [JsonIgnore]
        public bool HasSubFolders => Folders.Count > 0;

        /// <summary>
        /// EntryIdString is set here to the folder's dotted place in the tree, built from the
        /// parent's id and the folder's index. This differs from Aspose.Email, where EntryIdString
        /// is the folder's MAPI entry id.
        /// </summary>
        internal void Attach(PersonalStorage owner, FolderInfo parent, string entryId)
        {
            storage = owner;
            Parent = parent;
            EntryIdString = entryId;
            for (var i = 0; i < Folders.Count; i++)
            {
                Folders[i].Attach(owner, this, $"{entryId}.{i}");
            }
        }

        public IEnumerable<FolderInfo> EnumerateFolders() => Folders.ToList();

        public List<FolderInfo> GetSubFolders() => Folders.ToList();

        public IEnumerable<MessageInfo> EnumerateMessages() => Messages.Select(m => new MessageInfo(m)).ToList();

        public IEnumerable<MapiMessage> EnumerateMapiMessages() => Messages.ToList();

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            var folder = new FolderInfo { DisplayName = name, ContainerClass = containerClass };
            Folders.Add(folder);
            folder.Attach(storage, this, $"{EntryIdString}.{Folders.Count - 1}");
            storage.Changed = true;
            return folder;
        }

        public void AddMessage(MapiMessage message)
        {
            Messages.Add(message);
            storage.Changed = true;
        }
    }

    /// <summary>
    /// A message's place in a folder, handed to PersonalStorage.ExtractMessage.
    /// </summary>
    public class MessageInfo
    {
        internal MessageInfo(MapiMessage message) => Message = message;

        internal MapiMessage Message { get; }
    }
}
