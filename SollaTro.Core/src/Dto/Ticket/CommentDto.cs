/*
 * Turns a comment entity into a bindable view object, copying the creator's details and the
 * comment's own fields and building a profile-picture URL for the creator. Map holds all the
 * logic: it returns null for a null entity, and otherwise reads the comment's own fields from the
 * nested ticketComment.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.User;

namespace SollaTro.Core.Dto.Ticket
{
    public class CommentDto : ObservableObject
    {
        public string CreatorFullName { get; set; }

        public string CreatorUsername { get; set; }

        public string CreatorEmail { get; set; }

        public int Id { get; set; }

        public int? TicketId { get; set; }

        public string Description { get; set; }

        public DateTime? CreationTime { get; set; }

        public string CreatorUserId { get; set; }

        public string CreatorAvatar { get; set; }

        /// <summary>
        /// The avatar URL always carries both query parameters: with an empty or null creator id
        /// and no token it becomes
        /// "/Profile/GetProfilePictureByUser?userId=-1&amp;enc_auth_token=".
        /// </summary>
        public static CommentDto Map(CommentEntity result, string? token)
        {
            if (result == null) return null;

            string sourcePath = "/Profile/GetProfilePictureByUser";
            // The "-1" placeholder is used only in the avatar URL; the CreatorUserId property
            // still receives the raw value, which may be null or empty.
            var creatorUserId = "-1";

            if (!string.IsNullOrEmpty(result.ticketComment.CreatorUserId))
            {
                creatorUserId = result.ticketComment.CreatorUserId;
            }

            string parameter = string.Empty;
            if (!string.IsNullOrEmpty(token))
            {
                // Escaping keeps the token intact inside the query string; for example "a b+c"
                // becomes "a%20b%2Bc".
                parameter = Uri.EscapeDataString(token);
            }
            return new CommentDto
            {
                Id = result.ticketComment.Id,
                CreatorFullName = result.CreatorFullName,
                CreatorUsername = result.CreatorUsername,
                CreatorEmail = result.CreatorEmail,
                TicketId = result.ticketComment.TicketId,
                Description = result.ticketComment.Description,
                CreationTime = result.ticketComment.CreationTime,
                CreatorUserId = result.ticketComment.CreatorUserId,
                CreatorAvatar = $"{sourcePath}?userId={creatorUserId}&enc_auth_token={parameter}"
            };
        }
    }
}
