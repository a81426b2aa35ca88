/*
 * Turns a live-chat message entity into a display DTO. Map is the only entry point and works in
 * three steps: it decides whose message it is from the entity's side value, reads special payloads
 * from the message text, and builds avatar and download URLs from AccountDto.ApiUrl plus the
 * URL-escaped auth token. A payload is a [link], [file] or [image] prefix followed by JSON, or a
 * bare http address. When Map turns a message into a link or an attachment, it clears the entity's
 * message field, so Content comes out empty.
 */
using System;
using log4net;
using log4net.Config;
using SollaTro.Core.Entity.Settings;
using Newtonsoft.Json;
using SollaTro.Core.Entity.Livechat;

namespace SollaTro.Core.Dto.Machine
{
    public class LiveChatMessageDto
    {
        public string Content { get; set; }
        public string Username { get; set; }
        public DateTime? CreatedAt { get; set; }
        public bool IsUser { get; set; }
        public string AvatarUrl {get; set; }
        public string LinkUrl { get; set; }
        public string FileUrl { get; set; }
        public string FileName { get; set; }
        public bool IsHaveAttachment { get; set; }
        public bool IsImageAttachment { get; set; }

        /// <summary>
        /// Returns null for a null entity. The entity's message must not be null, because
        /// StartsWith is called on it directly. A JSON payload that is not valid makes JsonConvert
        /// throw out of Map.
        /// </summary>
        public static LiveChatMessageDto Map(LiveChatMessageEntity result, string email, string token)
        {
            if (result == null)
            {
                return null;
            }

            string api_url = $"{AccountDto.ApiUrl}/Profile/GetProfilePictureByUser";
            string encAuthToken = string.Empty;
            if (!string.IsNullOrEmpty(token))
            {
                encAuthToken = Uri.EscapeDataString(token);
            }

            // A side value of 1 marks the message as the user's own; any other value means the
            // other party, and this choice decides how AvatarUrl is built.
            bool isUser = result.side is 1;

            string linkUrl = string.Empty;
            string fileName = string.Empty;
            string fileUrl = string.Empty;
            bool isHaveAttachment = false;
            bool isImageAttachment = false;

            // The prefixes are checked in this order, and only the first match applies. Replace
            // removes every copy of the marker before deserializing, so
            // "[link]{\"message\":\"x\"}" gives LinkUrl "x" and an empty Content.
            if (result.message.StartsWith("[link]"))
            {
                LinkLiveChatEntity linkLiveChatMessage = JsonConvert.DeserializeObject<LinkLiveChatEntity>(result.message.Replace("[link]", ""));
                // If the JSON is the literal null, nothing is set and the raw text, prefix
                // included, stays as Content.
                if (linkLiveChatMessage != null)
                {
                    linkUrl = linkLiveChatMessage.message;
                    result.message = string.Empty;
                }        
            }
            else if (result.message.StartsWith("[file]"))
            {
                // A [file] payload becomes a non-image attachment. Its download URL passes fileId,
                // the escaped name, the content type and the auth token to Chat/GetUploadedObject.
                FileLiveChatEntity fileLiveChatMessageFile = JsonConvert.DeserializeObject<FileLiveChatEntity>(result.message.Replace("[file]", ""));

                if (fileLiveChatMessageFile != null)
                {
                    isHaveAttachment = true;
                    isImageAttachment = false;
                    fileName = fileLiveChatMessageFile.name;
                    // The content type goes into the URL unescaped; the file name and the auth
                    // token are escaped.
                    fileUrl = $"{AccountDto.ApiUrl}/Chat/GetUploadedObject?fileId={fileLiveChatMessageFile.id}&fileName={Uri.EscapeDataString(fileLiveChatMessageFile.name ?? string.Empty)}&contentType={fileLiveChatMessageFile.contentType}&enc_auth_token={encAuthToken}";
                    result.message = string.Empty;
                }
            }
            else if (result.message.StartsWith("[image]"))
            {
                // Builds the same URL as the [file] branch; the only difference is that
                // IsImageAttachment is true.
                FileLiveChatEntity fileLiveChatMessageImage = JsonConvert.DeserializeObject<FileLiveChatEntity>(result.message.Replace("[image]", ""));
                if (fileLiveChatMessageImage != null)
                {
                    isHaveAttachment = true;
                    isImageAttachment = true;
                    fileName = fileLiveChatMessageImage.name;
                    fileUrl = $"{AccountDto.ApiUrl}/Chat/GetUploadedObject?fileId={fileLiveChatMessageImage.id}&fileName={Uri.EscapeDataString(fileLiveChatMessageImage.name ?? string.Empty)}&contentType={fileLiveChatMessageImage.contentType}&enc_auth_token={encAuthToken}";
                    result.message = string.Empty;                        
                }                                    
            }
            else if (result.message.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) && !result.message.Contains(" "))
            {
                linkUrl = result.message;
                result.message = string.Empty;
            }
                
            // The user's own avatar is a relative path made from the email. The other party's
            // avatar comes from the profile-picture endpoint, keyed by targetUserId.
            return new LiveChatMessageDto
            {
                Content = result.message,
                Username = result.targetUsername,
                AvatarUrl = isUser ? $"/{email}.jpg" : $"{api_url}?userId={result.targetUserId}&enc_auth_token={encAuthToken}",
                IsUser = isUser,
                CreatedAt = result.creationTime,
                LinkUrl = linkUrl,
                FileUrl = fileUrl,
                IsHaveAttachment = isHaveAttachment,
                IsImageAttachment = isImageAttachment,
                FileName = fileName
            };
        }
    }
}
