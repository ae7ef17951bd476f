/*
 * Stand-in for the mail storage library's folder: its name, class, subfolders and messages, kept
 * in the store file. Every change is written back to the file at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public class FolderInfoCollection : List<FolderInfo>
    {
    }

    public class FolderInfo
    {
        private readonly PersonalStorage _storage;
        private readonly FolderData _data;

        internal FolderInfo(PersonalStorage storage, FolderData data)
        {
            _storage = storage;
            _data = data;
        }

        public string DisplayName => _data.DisplayName;

        public string? ContainerClass => _data.ContainerClass;

        public int ContentCount => _data.Messages.Count;

        public bool HasSubFolders => _data.Folders.Count > 0;

        public string EntryIdString => _data.EntryId;

        public FolderInfoCollection GetSubFolders()
        {
            FolderInfoCollection folders = new FolderInfoCollection();
            folders.AddRange(_data.Folders.Select(f => new FolderInfo(_storage, f)));
            return folders;
        }

        public FolderInfo? GetSubFolder(string name)
        {
            FolderData? folder = _data.Folders.FirstOrDefault(f => f.DisplayName == name);
            return folder == null ? null : new FolderInfo(_storage, folder);
        }

        public FolderInfo AddSubFolder(string name)
        {
            if (_data.Folders.Any(f => f.DisplayName == name))
                throw new InvalidOperationException("A folder named " + name + " already exists.");
            FolderData folder = new FolderData { DisplayName = name };
            _data.Folders.Add(folder);
            _storage.Save();
            return new FolderInfo(_storage, folder);
        }

        /// <summary>
        /// Gives copies, so a change to an enumerated message stays out of this store.
        /// </summary>
        public IEnumerable<MapiMessage> EnumerateMapiMessages()
        {
            return _data.Messages.Select(Copy).ToList();
        }

        public void AddMessage(MapiMessage message)
        {
            _data.Messages.Add(Copy(message));
            _storage.Save();
        }

        public void ChangeDisplayName(string name)
        {
            _data.DisplayName = name;
            _storage.Save();
        }

        public void ChangeContainerClass(string containerClass)
        {
            _data.ContainerClass = containerClass;
            _storage.Save();
        }

        private static MapiMessage Copy(MapiMessage message)
        {
            return JsonSerializer.Deserialize<MapiMessage>(JsonSerializer.Serialize(message))!;
        }
    }
}
