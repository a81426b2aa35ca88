using System.ComponentModel;

namespace SollaTro.Core.Extensions;

public static class EnumExtensions
{
    /// <summary>
    /// The member's Description (LocalizedDescription reads its key through Localization), or the
    /// member name when it has none.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
        return attribute?.Description ?? value.ToString();
    }
}
