/*
 * Ties a UserId to an API token, a client id, a secret key, an Enabled flag and a list of
 * restriction strings, with creation and last-change times and actors.
 */
namespace SollaTro.Core.Entity.Developer;

using System;

public class UserApiTokenEntity
{
    public string UserId { get; set; }
    public string ApiToken { get; set; }
    public bool Enabled { get; set; }
    public string ClientId { get; set; }
    public string SecretKey { get; set; }
    public List<string> Restrictions { get; set; }
    public DateTime CreatedAt { get; set; }
    public string CreatedBy { get; set; }
    public DateTime LastModifiedAt { get; set; }
    public string LastModifiedBy { get; set; }
}
