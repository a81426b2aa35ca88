/*
 * Item kinds for helpers; it has the same name as the Explorer TypeItemEnum but sits in a
 * different namespace.
 */
namespace SollaTro.Core.Helper.Enum;
public enum TypeItemEnum
{
    DIRIVE,
    FOLDER,
    FILE,
}
