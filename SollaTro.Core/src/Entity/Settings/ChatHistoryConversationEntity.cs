/*
 * A conversation summary holds nullable ids and timestamps, the last message and a selection flag.
 * A message holds content, sender, status, an IsUser flag, avatar bytes and Attachments, and
 * TechLivechatMessageEntity adds ContentRaw.
 */
namespace SollaTro.Core.Entity.Settings;

public class ChatHistoryConversationEntity
{
    public string Id { get; set; }
    public int? Status { get; set; }
    public int? ContactId { get; set; }
    public int? AssigneeId { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? LastActivityAt { get; set; }
    public string LastMessage { get; set; }
    public bool IsChooseConversation { get; set; }
}

public class TechLivechatMessageEntity : ChatHistoryMessageEntity
{
    public string ContentRaw { get; set; }
}

public class ChatHistoryMessageEntity
{
    public int? Id { get; set; }
    public string Content { get; set; }
    public int? MessageType { get; set; }
    public int? SenderId { get; set; }
    public int? AttachmentsId { get; set; }
    public List<Attachments> Attachments { get; set; }
    public int? Status { get; set; }
    public DateTime? CreatedAt { get; set; }
    public bool IsUser { get; set; }
    public byte[] Avatar { get; set; }  
}

public class Attachments
{
    public int id { get; set; }
       
    public int message_id { get; set; }
        
    public string file_type { get; set; }
        
    public long file_size { get; set; }

    public string data_url { get; set; }
    
    public string thumb_url { get; set; }
    
    /// <summary>
    /// Takes the last path segment of data_url and decodes only %20 into spaces: ".../a%20b.png"
    /// gives "a b.png". Any other escape stays as it is.
    /// </summary>
    public string file_name => Path.GetFileName(data_url).Replace("%20", " ");

    /// <summary>
    /// The extension match is case-sensitive, so "a.png" counts as an image but "A.PNG" does not.
    /// </summary>
    public bool is_image => new List<string>() { ".jpg", ".jpeg", ".png" }.Contains(Path.GetExtension(file_name));
}
