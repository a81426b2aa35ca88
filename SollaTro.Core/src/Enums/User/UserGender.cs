/*
 * Gender choices, each tagged with a localization key for its display text.
 */
namespace SollaTro.Core.Enums.User;
public enum UserGender
{
    [LocalizedDescription("GenderMale")]
    Male = 1,
    [LocalizedDescription("GenderFemale")]
    Female,
    [LocalizedDescription("GenderOther")]
    Other
}
