namespace SollaTro.App.Messaging;

/// <summary>
/// A new Chatwoot conversation message arrived.
/// </summary>
public sealed record ChatwootNewMessage;
