/*
 * Stand-in for the mail storage library's MAPI message: its fields, headers, attachments and
 * properties, kept in the store file as JSON. ToMapiMessageItem reads the typed item (calendar,
 * task, journal, contact) from the message's properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Aspose.Email.Mapi
{
    public enum MapiItemType
    {
        Message,
        Calendar,
        Contact,
        Task,
        Note,
        Journal
    }

    /// <summary>
    /// Property tags. FlagStatus and ExpiryTime are set by the program; the others hold the typed
    /// items' fields.
    /// </summary>
    public static class KnownPropertyList
    {
        public const long FlagStatus = 0x10900003;
        public const long ExpiryTime = 0x00150040;
        public const long StartDate = 0x00600040;
        public const long EndDate = 0x00610040;
        public const long DueDate = 0x81050040;
        public const long TaskStatus = 0x81010003;
        public const long Categories = 0x8001001F;
        public const long Companies = 0x8002001F;
        public const long Description = 0x8003001F;
        public const long DisplayName = 0x3001001F;
        public const long Email1EmailAddress = 0x8083001F;
        public const long MobileTelephoneNumber = 0x3A1C001F;
        public const long Title = 0x3A17001F;
        public const long CompanyName = 0x3A16001F;
    }

    public static class MapiPropertyTag
    {
        public const long PR_CREATION_TIME = 0x30070040;
        public const long PR_BIRTHDAY = 0x3A420040;
    }

    public class MapiProperty
    {
        /// <summary>
        /// Values are kept here as invariant text, with dates in round-trip "o" form. The library's
        /// property holds raw bytes typed by its tag.
        /// </summary>
        public string Value { get; set; } = "";

        public DateTime GetDateTime()
        {
            return DateTime.Parse(Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }

    /// <summary>
    /// Properties by tag; a tag that isn't set gives null.
    /// </summary>
    public class MapiPropertyCollection : Dictionary<long, MapiProperty>
    {
        public new MapiProperty? this[long tag]
        {
            get => TryGetValue(tag, out MapiProperty? property) ? property : null;
            set => base[tag] = value!;
        }
    }

    /// <summary>
    /// Headers by name; a header that isn't there gives null. ToString gives the header lines.
    /// </summary>
    public class HeaderCollection : Dictionary<string, string>
    {
        public new string? this[string name]
        {
            get => TryGetValue(name, out string? value) ? value : null;
            set => base[name] = value!;
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> header in this)
            {
                text.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            return text.ToString();
        }
    }

    public class MapiMessage
    {
        public MapiItemType SupportedType { get; set; }
        public string? Subject { get; set; }
        public string? Body { get; set; }
        public string? SenderName { get; set; }
        public string? SenderEmailAddress { get; set; }
        public string? DisplayTo { get; set; }
        public string? DisplayCc { get; set; }
        public string? DisplayBcc { get; set; }
        public string? InternetMessageId { get; set; }
        public DateTime DeliveryTime { get; set; }
        public DateTime ClientSubmitTime { get; set; }
        public HeaderCollection Headers { get; set; } = new HeaderCollection();

        /// <summary>
        /// The attachments' file names.
        /// </summary>
        public List<string> Attachments { get; set; } = new List<string>();

        public MapiPropertyCollection Properties { get; set; } = new MapiPropertyCollection();

        public void SetProperty(long tag, object value)
        {
            string text = value is DateTime date
                ? date.ToString("o", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            Properties[tag] = new MapiProperty { Value = text };
        }

        public MapiMessageItemBase? ToMapiMessageItem()
        {
            switch (SupportedType)
            {
                case MapiItemType.Calendar:
                    return new MapiCalendar(this);
                case MapiItemType.Task:
                    return new MapiTask(this);
                case MapiItemType.Journal:
                    return new MapiJournal(this);
                case MapiItemType.Contact:
                    return new MapiContact(this);
                default:
                    return null;
            }
        }

        internal string? GetString(long tag)
        {
            return Properties[tag]?.Value;
        }

        internal DateTime GetDate(long tag)
        {
            return Properties[tag]?.GetDateTime() ?? DateTime.MinValue;
        }

        internal string[]? GetList(long tag)
        {
            return GetString(tag)?.Split(';').Where(s => s.Length > 0).ToArray();
        }
    }
}
