/*
 * A general-purpose item for combo boxes and pickers: one wide bag of optional fields, where each
 * constructor fills only the pair or group a particular list needs. ToString returns Name, so
 * items built by constructors that set no Name, such as the number-only, machine or package ones,
 * return null from it. Each enum-typed constructor stores its value in its own property, so an
 * item carries only the enum its list uses.
 */
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.Public
{
    public class ComboboxEntity
    {
        /// <summary>
        /// Fields a constructor does not set keep their defaults: null for strings, 0 for numbers
        /// and enums, false for IsBank.
        /// </summary>
        public long MachineId { get; set; }
        public string MachineName { get; set; }
        public string Package { get; set; }
        public string PackageId { get; set; }
        public string PackageDetail { get; set; }
        public string SoftwareDetails { get; set; }
        public string Name { get; set; }
        public string NameCode { get; set; }
        public string Description { get; set; }
        public int Number { get; set; }
        public double NumberDouble { get; set; }
        public decimal Price { get; set; }
        public TicketStatusEnum TicketStatus { get; set; }
        public string CountryIcon { get; set; }
        public string StatusIcon { get; set; }
        public IssuesType IssuesType { get; set; }
        public Period FixedRentalBlockType { get; set; }
        public SupportTeamEnum Team { get; set; }

        public DocumentStatusEnum DocumentStatus { get; set; }
        public DocumentTypeEnum DocumentType { get; set; }
        public PanelTypeEnum PanelType { get; set; }
        public bool IsBank { get; set; }

        public ComboboxEntity(string name)
        {
            Name = name;
        }

        public ComboboxEntity(int number)
        {
            Number = number;
        }

        public ComboboxEntity(string name, int number)
        {
            Name = name;
            Number = number;
        }

        /// <summary>
        /// Overloads are chosen by argument type: ("x", 2) binds to the int overload and sets
        /// Number, while ("x", 2.0) binds here and sets NumberDouble, leaving Number at 0.
        /// </summary>
        public ComboboxEntity(string name, double number)
        {
            Name = name;
            NumberDouble = number;
        }

        /// <summary>
        /// Fills both numeric fields at once; no other overload sets Number and NumberDouble
        /// together.
        /// </summary>
        public ComboboxEntity(string name, double numberDouble, int number)
        {
            Name = name;
            NumberDouble = numberDouble;
            Number = number;
        }

        public ComboboxEntity(string name, Period fixedRentalBlockType)
        {
            Name = name;
            FixedRentalBlockType = fixedRentalBlockType;
        }


        public ComboboxEntity(string name, string nameCode, string description, string countryIcon, string statusIcon)
        {
            Name = name;
            NameCode = nameCode;
            Description = description;
            CountryIcon = countryIcon;
            StatusIcon = statusIcon;
        }

        public ComboboxEntity(string name, string nameCode)
        {
            Name = name;
            NameCode = nameCode;
        }

        /// <summary>
        /// A call whose first argument is a number selects this overload, which fills only the
        /// machine fields and leaves Name null.
        /// </summary>
        public ComboboxEntity(long machineId, string machineName, string package)
        {
            MachineId = machineId;
            MachineName = machineName;
            Package = package;
        }

        /// <summary>
        /// A call with three string arguments binds here rather than to the two-string name
        /// overload; it sets Package from packageName and leaves Name null.
        /// </summary>
        public ComboboxEntity(string packageName, string packageId, string packageDetail)
        {
            Package = packageName;
            PackageId = packageId;
            PackageDetail = packageDetail;
        }

        public ComboboxEntity(string name, IssuesType issuesType)
        {
            Name = name;
            IssuesType = issuesType;
        }

        public ComboboxEntity(string name, int number, decimal price)
        {
            Name = name;
            Number = number;
            Price = price;
        }

        /// <summary>
        /// A call with a string third argument binds here and not to the price overload;
        /// SoftwareDetails holds that text.
        /// </summary>
        public ComboboxEntity(string name, int number, string softwareDetails)
        {
            Name = name;
            Number = number;
            SoftwareDetails = softwareDetails;
        }

        /// <summary>
        /// IsBank takes its value from the isBlank parameter; the three-argument form leaves it
        /// false.
        /// </summary>
        public ComboboxEntity(string name, int number, string softwareDetails, bool isBlank)    
        {
            Name = name;
            Number = number;
            SoftwareDetails = softwareDetails;
            IsBank=isBlank;
        }


        /// <summary>
        /// Each enum overload below sets only Name and its own enum property; the other enum
        /// properties keep the value 0.
        /// </summary>
        public ComboboxEntity(string name, TicketStatusEnum ticketStatusEnum)
        { 
            Name = name;
            TicketStatus = ticketStatusEnum;
        }

        public ComboboxEntity(string name, SupportTeamEnum team)
        {
            Name = name;
            Team = team;
        }

        public ComboboxEntity(string name, DocumentStatusEnum status)
        {
            Name = name;
            DocumentStatus = status;
        }

        public ComboboxEntity(string name, DocumentTypeEnum type)
        {
            Name = name;
            DocumentType = type;
        }

        public ComboboxEntity(string name, PanelTypeEnum type)
        {
            Name = name;
            PanelType = type;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
