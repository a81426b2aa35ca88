/*
 * Holds one log entry: its text content and its creation time.
 */
using System;

namespace SollaTro.Core.Dto.Update;

public class UpdateEventsLog
{
    public string Content { get; set; }
    public DateTime CreatedAt { get; set; }
}
