/*
 * Explorer view kinds; MAIN is 0, so it is the default value.
 */
namespace SollaTro.Core.Enums.Explorer;

public enum TypeExplorer
{
    MAIN,
    YDRIVE,
    ZDRIVE,
    CDRIVE,
    IMAGE
}
