/*
 * Network connection kinds, from ETHERNET 1 through OTHER 3.
 */
namespace SollaTro.Core.Enums.User;

public enum NetworkType
{
    ETHERNET = 1,
    WIRELESS,
    OTHER,
}
