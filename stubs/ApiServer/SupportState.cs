// Part of the backend stand-in (see Program.cs): the support chat history. The real conversations live in the
// support desk's chat service; here they are only those a test adds.
namespace ApiServer;

public sealed record ChatMessage(int Id, string Body, bool IsUser, DateTime CreatedAt, IReadOnlyList<string> AttachmentUrls);

public sealed record ChatConversation(int Id, int UserId, DateTime CreatedAt, IReadOnlyList<ChatMessage> Messages);

public sealed class SupportState
{
    public List<ChatConversation> Conversations { get; } = [];
}
