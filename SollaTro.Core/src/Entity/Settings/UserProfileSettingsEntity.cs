/*
 * Profile fields: a full name, a phone, an optional birthday, an optional UserGender and a profile
 * photo string.
 */
using SollaTro.Core.Enums.User;

namespace SollaTro.Core.Entity.Settings;

public class UserProfileSettingsEntity
{
    public string FullName  { get; set; }
    public string Phone  { get; set; }
    public DateTime? Birthday  { get; set; }
    public UserGender? Gender  { get; set; }
    public string ProfilePhoto  { get; set; }
}
