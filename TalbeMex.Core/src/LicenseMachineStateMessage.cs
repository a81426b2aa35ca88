/*
 * JSON message stating whether a machine is enabled, optionally for one user.
 */
using System.Text.Json.Serialization;

namespace TalbeMex.Core;

public sealed record LicenseMachineStateMessage(
    [property: JsonPropertyName("machine_id")] long MachineId,
    bool Enabled,
    [property: JsonPropertyName("user_id")] string? UserId = null);
