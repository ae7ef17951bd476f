/*
 * Stand-in for the mail storage library's typed MAPI items. Each reads its fields from the
 * properties of the message it was made from (tags in KnownPropertyList).
 */
using System;

namespace Aspose.Email.Mapi
{
    public enum MapiTaskStatus
    {
        NotStarted,
        InProgress,
        Complete,
        Waiting,
        Deferred
    }

    public abstract class MapiMessageItemBase
    {
        protected MapiMessageItemBase(MapiMessage message)
        {
            Properties = message.Properties;
            Categories = message.GetList(KnownPropertyList.Categories);
        }

        public string[]? Categories { get; }

        public MapiPropertyCollection Properties { get; }
    }

    /// <summary>
    /// The library's calendar item has many more members than this one, which fills only a start
    /// and an end date, each read from one tag.
    /// </summary>
    public class MapiCalendar : MapiMessageItemBase
    {
        internal MapiCalendar(MapiMessage message) : base(message)
        {
            StartDate = message.GetDate(KnownPropertyList.StartDate);
            EndDate = message.GetDate(KnownPropertyList.EndDate);
        }

        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
    }

    public class MapiTask : MapiMessageItemBase
    {
        internal MapiTask(MapiMessage message) : base(message)
        {
            StartDate = message.GetDate(KnownPropertyList.StartDate);
            DueDate = message.GetDate(KnownPropertyList.DueDate);
            Status = (MapiTaskStatus)int.Parse(message.GetString(KnownPropertyList.TaskStatus) ?? "0");
        }

        public DateTime StartDate { get; }
        public DateTime DueDate { get; }
        public MapiTaskStatus Status { get; }
    }

    public class MapiJournal : MapiMessageItemBase
    {
        internal MapiJournal(MapiMessage message) : base(message)
        {
            StartTime = message.GetDate(KnownPropertyList.StartDate);
            EndTime = message.GetDate(KnownPropertyList.EndDate);
            Companies = message.GetList(KnownPropertyList.Companies);
            Description = message.GetString(KnownPropertyList.Description);
        }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public string[]? Companies { get; }
        public string? Description { get; }
    }

    /// <summary>
    /// The library's contact property sets carry many more fields. This stub fills only the display
    /// name, the first e-mail address, the mobile number, the title and the company, each read from
    /// a single tag.
    /// </summary>
    public class MapiContact : MapiMessageItemBase
    {
        internal MapiContact(MapiMessage message) : base(message)
        {
            NameInfo = new MapiContactNamePropertySet { DisplayName = message.GetString(KnownPropertyList.DisplayName) };
            ElectronicAddresses = new MapiContactElectronicAddressPropertySet
            {
                Email1 = new MapiContactElectronicAddress { EmailAddress = message.GetString(KnownPropertyList.Email1EmailAddress) }
            };
            Telephones = new MapiContactTelephonePropertySet { MobileTelephoneNumber = message.GetString(KnownPropertyList.MobileTelephoneNumber) };
            ProfessionalInfo = new MapiContactProfessionalPropertySet
            {
                Title = message.GetString(KnownPropertyList.Title),
                CompanyName = message.GetString(KnownPropertyList.CompanyName)
            };
        }

        public MapiContactNamePropertySet NameInfo { get; }
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; }
        public MapiContactTelephonePropertySet Telephones { get; }
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; }
    }

    public class MapiContactNamePropertySet
    {
        public string? DisplayName { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress? Email1 { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string? EmailAddress { get; set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string? MobileTelephoneNumber { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string? Title { get; set; }
        public string? CompanyName { get; set; }
    }
}
