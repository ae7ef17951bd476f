/*
 * Stand-in for the mail storage library's .pst/.ost store. A store file holds the whole store as
 * JSON and is written back after every change, so its length grows as items are added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Aspose.Email.Mapi;
using Aspose.Email.Storage;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    internal class StoreData
    {
        public string DisplayName { get; set; } = "";
        public string? Password { get; set; }
        public FolderData RootFolder { get; set; } = new FolderData();
    }

    internal class FolderData
    {
        public string EntryId { get; set; } = Guid.NewGuid().ToString("N");
        public string DisplayName { get; set; } = "";
        public string? ContainerClass { get; set; }
        public List<FolderData> Folders { get; set; } = new List<FolderData>();
        public List<MapiMessage> Messages { get; set; } = new List<MapiMessage>();
    }

    public class PersonalStorage : IDisposable
    {
        private readonly string _path;

        private PersonalStorage(string path, StoreData data)
        {
            _path = path;
            Data = data;
            Store = new MessageStore(this);
            RootFolder = new FolderInfo(this, data.RootFolder);
        }

        internal StoreData Data { get; }

        public MessageStore Store { get; }

        public FolderInfo RootFolder { get; }

        public static PersonalStorage FromFile(string path)
        {
            StoreData? data;
            try
            {
                data = JsonSerializer.Deserialize<StoreData>(File.ReadAllText(path));
            }
            catch (JsonException ex)
            {
                throw new InvalidDataException("The file is not a personal storage file: " + path, ex);
            }
            if (data?.RootFolder == null)
                throw new InvalidDataException("The file is not a personal storage file: " + path);
            return new PersonalStorage(path, data);
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            // The version argument is ignored here. The file is always JSON, not a store in the
            // library's Unicode format.
            PersonalStorage storage = new PersonalStorage(path, new StoreData());
            storage.Save();
            return storage;
        }

        internal void Save()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(Data));
        }

        /// <summary>
        /// Nothing is held open here, because each Save opens and closes the file itself. The
        /// library's store closes its file when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
