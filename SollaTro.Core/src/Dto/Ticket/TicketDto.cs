/*
 * Holds a ticket for display: its creator, processing and responsible users, team, status and
 * attachments, built from a ticket entity by Map. Map copies the names and team from the entity
 * and the ticket fields from its nested Ticket. It builds one profile-picture URL for each of the
 * three users, all sharing the same escaped token. TicketStatusId is the only property here that
 * raises a change notification, and ListStatus reads it on every access to offer the statuses a
 * ticket in that state may move to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Public;
using SollaTro.Core.Entity.User;
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Dto.Ticket
{
    public class TicketDto : ObservableObject
    {
        public int Id { get; set; }

        public string CreatorFullName { get; set; }

        public string CreatorUsername { get; set; }

        public string CreatorEmail { get; set; }

        public int? CreatorUserId { get; set; }

        public string ProcessingFullName { get; set; }

        public string ProcessingUsername { get; set; }

        public string ProcessingEmail { get; set; }

        public int? ProcessingUserId { get; set; }

        public string ResponsibleFullName { get; set; }

        public string ResponsibleUsername { get; set; }

        public string ResponsibleEmail { get; set; }

        public int? ResponsibleUserId { get; set; }

        public string TicketStatusName { get; set; }

        public string TeamName { get; set; }

        public int? TeamId { get; set; }

        /// <summary>
        /// Backing field for TicketStatusId, read and written only through that property, so each
        /// change raises PropertyChanged.
        /// </summary>
        private TicketStatusEnum _ticketStatusId;

        public int? TicketTypeId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Username { get; set; }

        public string MachineId { get; set; }

        public DateTime? CreationTime { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string ResponsibleAvatar { get; set; }

        public string ProcessingAvatar { get; set; }

        public string CreatorAvatar { get; set; }

        public bool IsNewTicket { get; set; }

        public List<string> ListAttachments { get; set; }

        /// <summary>
        /// The setter notifies with the literal name "TicketStatusId", so renaming the property
        /// also means updating this string.
        /// </summary>
        public TicketStatusEnum TicketStatusId
        {
            get => _ticketStatusId;
            set
            {
                _ticketStatusId = value;
                OnPropertyChanged("TicketStatusId");
            }
        }

        /// <summary>
        /// Builds a new list on each read, putting the current status first and then the statuses
        /// it may move to; for IN_PROGRESS that gives IN_PROGRESS, ON_HOLD, RESOLVED and REJECTED.
        /// The checks are independent ifs on one value, so at most one block adds entries, and a
        /// status with no block yields an empty list.
        /// </summary>
        public IReadOnlyList<ComboboxEntity> ListStatus
        {
            get
            {
                var listStatus = new List<ComboboxEntity>();
                if (TicketStatusId == TicketStatusEnum.CREATED)
                {
                    listStatus.Add(new ComboboxEntity("CREATED", TicketStatusEnum.CREATED));
                    listStatus.Add(new ComboboxEntity("NEW", TicketStatusEnum.NEW));
                }

                if (TicketStatusId == TicketStatusEnum.NEW)
                {
                    listStatus.Add(new ComboboxEntity("NEW", TicketStatusEnum.NEW));
                    listStatus.Add(new ComboboxEntity("IN_PROGRESS", TicketStatusEnum.IN_PROGRESS));
                    listStatus.Add(new ComboboxEntity("REJECTED", TicketStatusEnum.REJECTED));
                }

                if (TicketStatusId == TicketStatusEnum.IN_PROGRESS)
                {
                    listStatus.Add(new ComboboxEntity("IN_PROGRESS", TicketStatusEnum.IN_PROGRESS));
                    listStatus.Add(new ComboboxEntity("ON_HOLD", TicketStatusEnum.ON_HOLD));
                    listStatus.Add(new ComboboxEntity("RESOLVED", TicketStatusEnum.RESOLVED));
                    listStatus.Add(new ComboboxEntity("REJECTED", TicketStatusEnum.REJECTED));
                }

                // RESOLVED and CLOSED offer only themselves, so a combobox bound to this list has
                // no other choice for them.
                if (TicketStatusId == TicketStatusEnum.RESOLVED)
                {
                    listStatus.Add(new ComboboxEntity("RESOLVED", TicketStatusEnum.RESOLVED));
                }

                // REJECTED can go back to IN_PROGRESS, ON_HOLD or RESOLVED, but not to NEW.
                if (TicketStatusId == TicketStatusEnum.REJECTED)
                {
                    listStatus.Add(new ComboboxEntity("REJECTED", TicketStatusEnum.REJECTED));
                    listStatus.Add(new ComboboxEntity("IN_PROGRESS", TicketStatusEnum.IN_PROGRESS));
                    listStatus.Add(new ComboboxEntity("ON_HOLD", TicketStatusEnum.ON_HOLD));
                    listStatus.Add(new ComboboxEntity("RESOLVED", TicketStatusEnum.RESOLVED));
                }

                // ON_HOLD offers IN_PROGRESS and RESOLVED but, unlike IN_PROGRESS, not REJECTED.
                if (TicketStatusId == TicketStatusEnum.ON_HOLD)
                {
                    listStatus.Add(new ComboboxEntity("ON_HOLD", TicketStatusEnum.ON_HOLD));
                    listStatus.Add(new ComboboxEntity("IN_PROGRESS", TicketStatusEnum.IN_PROGRESS));
                    listStatus.Add(new ComboboxEntity("RESOLVED", TicketStatusEnum.RESOLVED));
                }

                if (TicketStatusId == TicketStatusEnum.CLOSED)
                {
                    listStatus.Add(new ComboboxEntity("CLOSED", TicketStatusEnum.CLOSED));
                }

                return listStatus;
            }
        }

        /// <summary>
        /// Returns null for a null entity; otherwise it reads names, team and attachments from the
        /// entity itself and the ticket fields from result.Ticket.
        /// </summary>
        public static TicketDto Map(TicketEntity result, string? token)
        {
            if (result == null) return null;

            string sourcePath = "/Profile/GetProfilePictureByUser";

            var parameter = string.Empty;
            // A missing user id falls back to -1 in the avatar URLs only; the CreatorUserId,
            // ProcessingUserId and ResponsibleUserId properties keep their null values.
            var creatorUserId = -1;
            var responsibleUserId = -1;
            var processingUserId = -1;

            // A null or empty token leaves enc_auth_token empty in all three URLs; otherwise the
            // token is escaped once and reused, so "a b+c" becomes "a%20b%2Bc".
            if (!string.IsNullOrEmpty(token))
            {
                parameter = Uri.EscapeDataString(token);
            }

            if (result.Ticket.CreatorUserId.HasValue)
            {
                creatorUserId = result.Ticket.CreatorUserId.Value;
            }

            if (result.Ticket.ResponsibleUserId.HasValue)
            {
                responsibleUserId = result.Ticket.ResponsibleUserId.Value;
            }

            if (result.Ticket.ProcessingUserId.HasValue)
            {
                processingUserId = result.Ticket.ProcessingUserId.Value;
            }

            // TicketStatusId is assigned through its notifying setter, so ListStatus reflects the
            // mapped status on its first read. For example, a responsible user 42 with no token
            // gives "/Profile/GetProfilePictureByUser?userId=42&enc_auth_token=".
            return new TicketDto
            {
                Id = result.Ticket.Id,
                CreatorFullName = result.CreatorFullName,
                CreatorUsername = result.CreatorUsername,
                CreatorEmail = result.CreatorEmail,
                ProcessingFullName = result.ProcessingFullName,
                ProcessingUsername = result.ProcessingUsername,
                ProcessingEmail = result.ProcessingEmail,
                ResponsibleFullName = result.ResponsibleFullName,
                ResponsibleUsername = result.ResponsibleUsername,
                ResponsibleEmail = result.ResponsibleEmail,
                TicketStatusName = result.TicketStatusName,
                TeamName = result.TeamName,
                TeamId = result.TeamId,
                IsNewTicket = result.IsNewTicket,
                Description = result.Ticket.Description,
                MachineId = result.Ticket.MachineId,
                CreationTime = result.Ticket.CreationTime,
                CreatorUserId = result.Ticket.CreatorUserId,
                TicketStatusId = result.Ticket.TicketStatusId,
                ProcessingUserId = result.Ticket.ProcessingUserId,
                ResponsibleUserId = result.Ticket.ResponsibleUserId,
                TicketTypeId = result.Ticket.TicketTypeId,
                Title = result.Ticket.Title,
                Username = result.Ticket.Username,
                ListAttachments = result.ListAttachments,
                CreatorAvatar = $"{sourcePath}?userId={creatorUserId}&enc_auth_token={parameter}",
                ResponsibleAvatar = $"{sourcePath}?userId={responsibleUserId}&enc_auth_token={parameter}",
                ProcessingAvatar = $"{sourcePath}?userId={processingUserId}&enc_auth_token={parameter}"
            };
        }
    }
}
