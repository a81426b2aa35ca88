/*
 * Wraps a single string in a lowercase message property and holds nothing else.
 */
using System.Text.Json.Serialization;

namespace SollaTro.Core.Entity.Livechat;

public class LinkLiveChatEntity
{
    public string message { get; set; }
}
