/*
 * Stand-in for the mail storage library's store details: its display name and password, read
 * from and written back to the store file.
 */
using Aspose.Email.Storage.Pst;

namespace Aspose.Email.Storage
{
    public class MessageStore
    {
        private readonly PersonalStorage _storage;

        internal MessageStore(PersonalStorage storage)
        {
            _storage = storage;
        }

        public bool IsPasswordProtected => _storage.Data.Password != null;

        public bool IsPasswordValid(string password)
        {
            return password == _storage.Data.Password;
        }

        public void ChangeDisplayName(string displayName)
        {
            _storage.Data.DisplayName = displayName;
            _storage.Save();
        }
    }
}
